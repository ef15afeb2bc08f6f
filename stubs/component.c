/*
 * Stand-in, for Linux and Mono, of the native video component that the CynoRex interop assembly
 * declares, and of the parts of Windows' COM runtime (ole32: CoCreateInstance) and OLE Automation
 * runtime (oleaut32: BSTR and SAFEARRAY functions) that Mono calls with MONO_COM=MS. Built as
 * libole32.so and liboleaut32.so (one object, two names). There is no camera, window or renderer
 * here: the capture makes a test pattern, and a display object has no window, so PlayMouse plays
 * its mouse. Guids and slot order follow the interop assembly's declarations.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <wchar.h>

typedef int32_t HRESULT;
typedef wchar_t *BSTR;
#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_FAIL ((HRESULT)0x80004005)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define CLASS_E_NOTLICENSED ((HRESULT)0x80040112)
#define CONNECT_E_NOCONNECTION ((HRESULT)0x80040200)
#define CONNECT_E_CANNOTCONNECT ((HRESULT)0x80040202)

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef void (*Slot)(void);
#define VT(p) (*(Slot **)(p))
#define QI_OF(p, iid, out) ((HRESULT (*)(void *, const GUID *, void **))VT(p)[0])(p, iid, out)
#define RELEASE(p) ((uint32_t (*)(void *))VT(p)[2])(p)
#define ADDREF(p) ((uint32_t (*)(void *))VT(p)[1])(p)

enum Kind { K_SETTINGS, K_DEVICE, K_COLLECTION, K_UTILS, K_OVERLAY, K_FRAME, K_CAPTURE, K_DISPLAY };
enum State { VCS_Stopped = 1, VCS_Started, VCS_Starting, VCS_Stopping };
enum { FW = 320, FH = 240 };

typedef struct ClassDef ClassDef;
typedef struct Sink { int cookie; void *sink; } Sink;
typedef struct Obj {
    Slot *vtbl;          /* the class's own dual interface: IUnknown, IDispatch, its members */
    Slot *cpc;           /* IConnectionPointContainer (capture and display) */
    Slot *cp;            /* the one IConnectionPoint, for the class's event interface */
    const ClassDef *cls;
    int32_t refs;
    BSTR xml;
    void **items; int count;                   /* collections; a capture's overlays */
    uint8_t *pixels; int width, height;        /* overlay RGBA, frame BGRA */
    int state, stop, have_frame; long frame_no; pthread_t thread;
    struct Obj *source, *overlays; short show_zones;   /* display */
    Sink *sinks; int nsinks, next_cookie;
} Obj;

struct ClassDef { const char *name, *clsid, *iid; enum Kind kind; Slot *vtbl; GUID c, i; };

static pthread_mutex_t g_lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static char *g_trace;

static void parse_guid(const char *s, GUID *g)
{
    sscanf(s, "%8x-%4hx-%4hx-%2hhx%2hhx-%2hhx%2hhx%2hhx%2hhx%2hhx%2hhx", &g->d1, &g->d2, &g->d3,
           &g->d4[0], &g->d4[1], &g->d4[2], &g->d4[3], &g->d4[4], &g->d4[5], &g->d4[6], &g->d4[7]);
}

static int is_guid(const GUID *g, const char *s)
{
    GUID t;
    parse_guid(s, &t);
    return memcmp(g, &t, sizeof t) == 0;
}

#define IID_IUnknown "00000000-0000-0000-C000-000000000046"
#define IID_IDispatch "00020400-0000-0000-C000-000000000046"
#define IID_ICPC "B196B284-BAB4-101A-B69C-00AA00341D07"
#define IID_ICP "B196B286-BAB4-101A-B69C-00AA00341D07"
#define IID_CaptureEvents "10C557EE-EC68-4330-BF7D-BD990F85ED1E"
#define IID_DisplayEvents "8F897058-F736-4F4C-A2A3-687F9F4D1965"
#define IID_IImageOverlay "39A5483D-152C-4628-80D6-28DC92F97751"

/* ---- BSTR (MONO_COM=MS: 32-bit characters, length counted in characters) ---- */

BSTR SysAllocStringLen(const wchar_t *s, uint32_t len)
{
    size_t *p = malloc(sizeof(size_t) + (len + 1) * sizeof(wchar_t));
    BSTR b = (BSTR)(p + 1);
    p[0] = len;
    if (s) memcpy(b, s, len * sizeof(wchar_t));
    else memset(b, 0, len * sizeof(wchar_t));
    b[len] = 0;
    return b;
}

uint32_t SysStringLen(BSTR b) { return b ? (uint32_t)((size_t *)b)[-1] : 0; }

void SysFreeString(BSTR b) { if (b) free((size_t *)b - 1); }

/* ---- SAFEARRAY: only arrays of VARIANT (24 bytes each), as the declarations marshal them ---- */

typedef struct { uint32_t cElements; int32_t lLbound; } SAFEARRAYBOUND;
typedef struct { uint16_t cDims, fFeatures; uint32_t cbElements, cLocks; uint8_t *pvData; SAFEARRAYBOUND b[]; } SAFEARRAY;
enum { VT_VARIANT = 12, VARIANT_SIZE = 24 };

static size_t sa_count(SAFEARRAY *a)
{
    size_t n = 1;
    for (int d = 0; d < a->cDims; d++) n *= a->b[d].cElements;
    return n;
}

SAFEARRAY *SafeArrayCreate(uint16_t vt, uint32_t dims, SAFEARRAYBOUND *bounds)
{
    if (vt != VT_VARIANT) return NULL;
    SAFEARRAY *a = calloc(1, sizeof *a + dims * sizeof *bounds);
    a->cDims = dims;
    a->cbElements = VARIANT_SIZE;
    memcpy(a->b, bounds, dims * sizeof *bounds);
    a->pvData = calloc(sa_count(a) ? sa_count(a) : 1, VARIANT_SIZE);
    return a;
}

uint32_t SafeArrayGetDim(SAFEARRAY *a) { return a->cDims; }

HRESULT SafeArrayGetLBound(SAFEARRAY *a, uint32_t dim, long *out)
{
    if (dim < 1 || dim > a->cDims) return E_INVALIDARG;
    *out = a->b[dim - 1].lLbound;
    return S_OK;
}

HRESULT SafeArrayGetUBound(SAFEARRAY *a, uint32_t dim, long *out)
{
    if (dim < 1 || dim > a->cDims) return E_INVALIDARG;
    *out = a->b[dim - 1].lLbound + (long)a->b[dim - 1].cElements - 1;
    return S_OK;
}

HRESULT SafeArrayPtrOfIndex(SAFEARRAY *a, int *index, void **out)
{
    size_t offset = 0, stride = 1;
    for (int d = 0; d < a->cDims; d++) {
        long i = index[d] - a->b[d].lLbound;
        if (i < 0 || i >= (long)a->b[d].cElements) return E_INVALIDARG;
        offset += i * stride;
        stride *= a->b[d].cElements;
    }
    *out = a->pvData + offset * a->cbElements;
    return S_OK;
}

HRESULT SafeArrayPutElement(SAFEARRAY *a, int *index, void *value)
{
    void *p;
    HRESULT hr = SafeArrayPtrOfIndex(a, index, &p);
    if (hr == S_OK) memcpy(p, value, a->cbElements);
    return hr;
}

HRESULT SafeArrayDestroy(SAFEARRAY *a)
{
    if (a) { free(a->pvData); free(a); }
    return S_OK;
}

/* ---- objects ---- */

extern Slot vt_settings[], vt_device[], vt_collection[], vt_utils[], vt_overlay[], vt_frame[],
    vt_capture[], vt_display[], vt_cpc[], vt_cp[];

static ClassDef classes[] = {
    { "CodecFFV1", "1043C529-D1FE-44B4-994B-414DF80C46C5", "15DDD9EB-2A3A-49DF-BA64-90BB2D74BCD7", K_SETTINGS, vt_settings },
    { "CodecMPEG2", "C8503D41-39A5-4803-AE0F-544AACC9FEC4", "9EAB5018-D435-468A-8A93-165BEDE9AC54", K_SETTINGS, vt_settings },
    { "CodecMPEG4", "3C61F9EA-88E0-483C-8B3D-A8C1D2AE18C2", "1E855C99-D73C-4EA1-82B1-CC2812B65DD2", K_SETTINGS, vt_settings },
    { "FrameImage", "FB28E77B-5F04-4B5A-81A7-AC1266D9A2E0", "BDB5CFCC-22A5-4296-9D02-85485BEB39E0", K_FRAME, vt_frame },
    { "IPCamera", "9EC20369-0FDC-431C-858B-8EFAA2D889F4", "890B4A72-9A2E-4113-9642-50D1383465CC", K_SETTINGS, vt_settings },
    { "ImageOverlay", "88F1B1E3-CBE5-4FD5-BF16-FEAA4ABB6082", IID_IImageOverlay, K_OVERLAY, vt_overlay },
    { "MotionZone", "F1F1FD36-F01B-440E-8149-47DDDFBB614C", "96DD6AF2-3802-43BF-A159-09BBA412FAFE", K_SETTINGS, vt_settings },
    { "MotionZoneCollection", "23B5181A-9C39-462A-AF40-034A4532A287", "0970CF50-678B-4E7F-A686-25F32D433072", K_COLLECTION, vt_collection },
    { "OutputVideoFile", "72480A5A-EBA2-41C3-8104-F6D369F4036F", "6804FF4B-913B-4B82-A761-5CCAF6650205", K_SETTINGS, vt_settings },
    { "OverlayCollection", "9479C137-135E-467D-9360-471E37E25D0E", "95817658-0CDA-4B86-AC88-54591E232068", K_COLLECTION, vt_collection },
    { "VideoCapture", "921C1241-1FA6-4928-B3C0-3DF9232349F9", "9CA41286-ED2E-456B-9A5C-164717A84DF9", K_CAPTURE, vt_capture },
    { "VideoCaptureUtils", "0653A7C2-9541-43DD-840B-1C6D7A66A40D", "CBC37783-5C75-475B-8611-93C9CA7BD3EC", K_UTILS, vt_utils },
    { "VideoDevice", "2989DBF3-E379-478E-8E20-7C5EA35163E6", "8A40EA7D-692C-40EE-9258-6436D1724739", K_DEVICE, vt_device },
    { "VideoDisplayControl", "36C6D1BE-DF51-4A4D-B1F0-2D8422FAB6A7", "32FBD980-57C3-416B-810C-E8A8FAF3B248", K_DISPLAY, vt_display },
    { "VideoFile", "2163EDF7-77E3-4A3A-9226-ED6B73906233", "70AF59AC-483A-4935-B493-833D39869646", K_SETTINGS, vt_settings },
};
#define NCLASSES (int)(sizeof classes / sizeof classes[0])
static pthread_once_t classes_once = PTHREAD_ONCE_INIT;

static void parse_classes(void)
{
    for (int k = 0; k < NCLASSES; k++) {
        parse_guid(classes[k].clsid, &classes[k].c);
        parse_guid(classes[k].iid, &classes[k].i);
    }
}

static void to_utf8(const wchar_t *s, uint32_t n, char *out)
{
    for (uint32_t k = 0; k < n; k++) {
        uint32_t c = (uint32_t)s[k];
        if (c < 0x80) *out++ = (char)c;
        else if (c < 0x800) { *out++ = 0xC0 | c >> 6; *out++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *out++ = 0xE0 | c >> 12; *out++ = 0x80 | (c >> 6 & 63); *out++ = 0x80 | (c & 63); }
        else { *out++ = 0xF0 | c >> 18; *out++ = 0x80 | (c >> 12 & 63); *out++ = 0x80 | (c >> 6 & 63); *out++ = 0x80 | (c & 63); }
    }
    *out = 0;
}

/* One line in the trace file for each call into the component, once SetTraceFile named one. */
static void trace(Obj *o, const char *method)
{
    pthread_mutex_lock(&g_lock);
    FILE *f = g_trace ? fopen(g_trace, "a") : NULL;
    if (f) { fprintf(f, "%s.%s\n", o->cls->name, method); fclose(f); }
    pthread_mutex_unlock(&g_lock);
}

static const ClassDef *class_named(const char *name)
{
    for (int k = 0; k < NCLASSES; k++)
        if (!strcmp(classes[k].name, name)) return &classes[k];
    return NULL;
}

/* QueryInterface on any COM pointer, ours or not; a null pointer has no interface. */
static HRESULT query(void *p, const char *iid, void **out)
{
    GUID g;
    parse_guid(iid, &g);
    return p ? QI_OF(p, &g, out) : E_NOINTERFACE;
}

static Obj *of_cpc(void *p) { return (Obj *)((char *)p - offsetof(Obj, cpc)); }
static Obj *of_cp(void *p) { return (Obj *)((char *)p - offsetof(Obj, cp)); }

static uint32_t AddRef(Obj *o) { return __sync_add_and_fetch(&o->refs, 1); }

static void clear_items(Obj *o)
{
    for (int k = 0; k < o->count; k++) RELEASE(o->items[k]);
    free(o->items);
    o->items = NULL;
    o->count = 0;
}

static void stop_thread(Obj *c)
{
    __atomic_store_n(&c->stop, 1, __ATOMIC_SEQ_CST);
    pthread_join(c->thread, NULL);
}

static uint32_t Release(Obj *o)
{
    uint32_t n = __sync_sub_and_fetch(&o->refs, 1);
    if (n) return n;
    if (o->cls->kind == K_CAPTURE && o->state == VCS_Started) stop_thread(o);
    clear_items(o);
    for (int k = 0; k < o->nsinks; k++) RELEASE(o->sinks[k].sink);
    if (o->source) Release(o->source);
    if (o->overlays) Release(o->overlays);
    SysFreeString(o->xml);
    free(o->sinks);
    free(o->pixels);
    free(o);
    return 0;
}

static HRESULT QueryInterface(Obj *o, const GUID *iid, void **out)
{
    if (is_guid(iid, IID_IUnknown) || is_guid(iid, IID_IDispatch) || !memcmp(iid, &o->cls->i, sizeof *iid))
        *out = o;
    else if ((o->cls->kind == K_CAPTURE || o->cls->kind == K_DISPLAY) && is_guid(iid, IID_ICPC))
        *out = &o->cpc;
    else {
        *out = NULL;
        return E_NOINTERFACE;
    }
    AddRef(o);
    return S_OK;
}

static HRESULT NotImpl(void) { return E_NOTIMPL; }

static Obj *new_obj(const ClassDef *cls)
{
    Obj *o = calloc(1, sizeof *o);
    o->vtbl = cls->vtbl;
    o->cpc = vt_cpc;
    o->cp = vt_cp;
    o->cls = cls;
    o->refs = 1;
    o->state = VCS_Stopped;
    if (cls->kind == K_DISPLAY) o->overlays = new_obj(class_named("OverlayCollection"));
    return o;
}

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **out)
{
    pthread_once(&classes_once, parse_classes);
    for (int k = 0; k < NCLASSES; k++) {
        if (memcmp(clsid, &classes[k].c, sizeof *clsid)) continue;
        Obj *o = new_obj(&classes[k]);
        HRESULT hr = QueryInterface(o, iid, out);
        Release(o);
        return hr;
    }
    *out = NULL;
    return REGDB_E_CLASSNOTREG;
}

/* ---- settings as XML ---- */

static HRESULT GetConfigXml(Obj *o, BSTR *out)
{
    trace(o, "GetConfigXml");
    pthread_mutex_lock(&g_lock);
    if (o->xml) *out = SysAllocStringLen(o->xml, SysStringLen(o->xml));
    else {
        wchar_t empty[64];
        int n = swprintf(empty, 64, L"<%s/>", o->cls->name);
        *out = SysAllocStringLen(empty, n);
    }
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

static HRESULT SetConfigXml(Obj *o, BSTR xml)
{
    trace(o, "SetConfigXml");
    if (!SysStringLen(xml)) return E_INVALIDARG;
    pthread_mutex_lock(&g_lock);
    SysFreeString(o->xml);
    o->xml = SysAllocStringLen(xml, SysStringLen(xml));
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

static HRESULT ShowProperties(Obj *o)
{
    trace(o, "ShowProperties");  /* no device dialog can open here */
    return S_OK;
}

static HRESULT MakeCopy(Obj *o, void **out)
{
    trace(o, "MakeCopy");
    Obj *copy = new_obj(o->cls);
    pthread_mutex_lock(&g_lock);
    if (o->xml) copy->xml = SysAllocStringLen(o->xml, SysStringLen(o->xml));
    pthread_mutex_unlock(&g_lock);
    *out = copy;
    return S_OK;
}

/* ---- collections: they hold the objects handed in, by their IUnknown ---- */

static HRESULT Add(Obj *o, void *item)
{
    void *unk;
    trace(o, "Add");
    if (query(item, IID_IUnknown, &unk) != S_OK) return E_INVALIDARG;
    pthread_mutex_lock(&g_lock);
    o->items = realloc(o->items, (o->count + 1) * sizeof *o->items);
    o->items[o->count++] = unk;
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

static HRESULT remove_index(Obj *o, int index)
{
    pthread_mutex_lock(&g_lock);
    if (index < 0 || index >= o->count) { pthread_mutex_unlock(&g_lock); return E_INVALIDARG; }
    void *item = o->items[index];
    memmove(o->items + index, o->items + index + 1, (o->count - index - 1) * sizeof *o->items);
    o->count--;
    pthread_mutex_unlock(&g_lock);
    RELEASE(item);
    return S_OK;
}

static HRESULT Remove(Obj *o, void *item)
{
    void *unk;
    HRESULT hr = E_INVALIDARG;
    trace(o, "Remove");
    if (query(item, IID_IUnknown, &unk) != S_OK) return E_INVALIDARG;
    pthread_mutex_lock(&g_lock);
    for (int k = 0; k < o->count; k++)
        if (o->items[k] == unk) { hr = remove_index(o, k); break; }
    pthread_mutex_unlock(&g_lock);
    RELEASE(unk);
    return hr;
}

static HRESULT RemoveAt(Obj *o, int index)
{
    trace(o, "RemoveAt");
    return remove_index(o, index);
}

static HRESULT Clear(Obj *o)
{
    trace(o, "Clear");
    pthread_mutex_lock(&g_lock);
    clear_items(o);
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

/* ---- utilities ---- */

static HRESULT SetTraceFile(Obj *o, BSTR path)
{
    pthread_mutex_lock(&g_lock);
    free(g_trace);
    g_trace = NULL;
    if (SysStringLen(path)) {
        g_trace = malloc(SysStringLen(path) * 4 + 1);
        to_utf8(path, SysStringLen(path), g_trace);
    }
    pthread_mutex_unlock(&g_lock);
    trace(o, "SetTraceFile");
    return S_OK;
}

/* A licence check: no key is accepted; everything else runs as an evaluation copy. */
static HRESULT SetDeveloperLicenseKey(Obj *o, BSTR key)
{
    trace(o, "SetDeveloperLicenseKey");
    return CLASS_E_NOTLICENSED;
}

/* ---- overlays and frames ---- */

static HRESULT SetImageBufferRGBA(Obj *o, SAFEARRAY *buffer, int width, int height, int stride)
{
    trace(o, "SetImageBufferRGBA");
    if (!buffer || width < 1 || height < 1 || stride < 4 * width) return E_INVALIDARG;
    size_t n = sa_count(buffer);
    if (n < (size_t)stride * height) return E_INVALIDARG;
    uint8_t *rgba = malloc((size_t)width * height * 4);
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width * 4; x++)   /* each element a VARIANT, its value at offset 8 */
            rgba[y * width * 4 + x] = buffer->pvData[((size_t)y * stride + x) * VARIANT_SIZE + 8];
    pthread_mutex_lock(&g_lock);
    free(o->pixels);
    o->pixels = rgba;
    o->width = width;
    o->height = height;
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

static int (*GdipCreateBitmapFromScan0)(int, int, int, int, uint8_t *, void **);

static void gdiplus_start(void)
{
    void *lib = dlopen("libgdiplus.so.0", RTLD_NOW);
    struct { uint32_t version; void *debug; int no_thread, no_codecs; } input = { 1, NULL, 0, 0 };
    uintptr_t token;
    if (!lib) return;
    ((int (*)(uintptr_t *, void *, void *))dlsym(lib, "GdiplusStartup"))(&token, &input, NULL);
    GdipCreateBitmapFromScan0 = (int (*)(int, int, int, int, uint8_t *, void **))dlsym(lib, "GdipCreateBitmapFromScan0");
}

/* The handle is a libgdiplus bitmap, which keeps its own copy of the pixels; like an HBITMAP it
   belongs to the caller. */
static HRESULT GetHBitmap(Obj *o, int64_t *out)
{
    static pthread_once_t once = PTHREAD_ONCE_INIT;
    void *bitmap = NULL;
    trace(o, "GetHBitmap");
    pthread_once(&once, gdiplus_start);
    if (!o->pixels || !GdipCreateBitmapFromScan0) return E_FAIL;
    uint8_t *copy = malloc((size_t)o->width * o->height * 4);
    memcpy(copy, o->pixels, (size_t)o->width * o->height * 4);
    if (GdipCreateBitmapFromScan0(o->width, o->height, o->width * 4, 0x26200A /* 32bpp ARGB */, copy, &bitmap))
        return E_FAIL;
    *out = (int64_t)(intptr_t)bitmap;
    return S_OK;
}

/* ---- connection points ---- */

static const char *event_iid(Obj *o) { return o->cls->kind == K_CAPTURE ? IID_CaptureEvents : IID_DisplayEvents; }

/* Calls slot 7 + index of the event interface on every advised sink, outside the lock. */
static void fire(Obj *o, int index, intptr_t a, intptr_t b, intptr_t c)
{
    pthread_mutex_lock(&g_lock);
    int n = o->nsinks;
    void **sinks = malloc((n ? n : 1) * sizeof *sinks);
    for (int k = 0; k < n; k++) { sinks[k] = o->sinks[k].sink; ADDREF(sinks[k]); }
    pthread_mutex_unlock(&g_lock);
    for (int k = 0; k < n; k++) {
        ((void (*)(void *, void *, intptr_t, intptr_t, intptr_t))VT(sinks[k])[7 + index])(sinks[k], o, a, b, c);
        RELEASE(sinks[k]);
    }
    free(sinks);
}

static HRESULT CPC_QueryInterface(void *p, const GUID *iid, void **out) { return QueryInterface(of_cpc(p), iid, out); }
static uint32_t CPC_AddRef(void *p) { return AddRef(of_cpc(p)); }
static uint32_t CPC_Release(void *p) { return Release(of_cpc(p)); }

static HRESULT FindConnectionPoint(void *p, const GUID *iid, void **out)
{
    Obj *o = of_cpc(p);
    trace(o, "FindConnectionPoint");
    if (!is_guid(iid, event_iid(o))) { *out = NULL; return CONNECT_E_NOCONNECTION; }
    AddRef(o);
    *out = &o->cp;
    return S_OK;
}

static HRESULT CP_QueryInterface(void *p, const GUID *iid, void **out)
{
    if (!is_guid(iid, IID_IUnknown) && !is_guid(iid, IID_ICP)) { *out = NULL; return E_NOINTERFACE; }
    AddRef(of_cp(p));
    *out = p;
    return S_OK;
}
static uint32_t CP_AddRef(void *p) { return AddRef(of_cp(p)); }
static uint32_t CP_Release(void *p) { return Release(of_cp(p)); }

static HRESULT Advise(void *p, void *unknown, int *cookie)
{
    Obj *o = of_cp(p);
    void *sink;
    trace(o, "Advise");
    if (query(unknown, event_iid(o), &sink) != S_OK) return CONNECT_E_CANNOTCONNECT;
    pthread_mutex_lock(&g_lock);
    o->sinks = realloc(o->sinks, (o->nsinks + 1) * sizeof *o->sinks);
    o->sinks[o->nsinks].cookie = *cookie = ++o->next_cookie;
    o->sinks[o->nsinks++].sink = sink;
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

static HRESULT Unadvise(void *p, int cookie)
{
    Obj *o = of_cp(p);
    void *sink = NULL;
    trace(o, "Unadvise");
    pthread_mutex_lock(&g_lock);
    for (int k = 0; k < o->nsinks; k++)
        if (o->sinks[k].cookie == cookie) {
            sink = o->sinks[k].sink;
            o->sinks[k] = o->sinks[--o->nsinks];
            break;
        }
    pthread_mutex_unlock(&g_lock);
    if (!sink) return CONNECT_E_NOCONNECTION;
    RELEASE(sink);
    return S_OK;
}

/* ---- capture ---- */

/* The test pattern of frame n, with the overlays blended on by alpha at the top-left corner. */
static void render(Obj *c, long n, uint8_t *bgra)
{
    for (int y = 0; y < FH; y++)
        for (int x = 0; x < FW; x++) {
            uint8_t *p = bgra + (y * FW + x) * 4;
            p[0] = (uint8_t)(x + 2 * n);
            p[1] = (uint8_t)(y + n);
            p[2] = (uint8_t)((x ^ y) + 3 * n);
            p[3] = 255;
        }
    for (int k = 0; k < c->count; k++) {
        Obj *ov = c->items[k];
        for (int y = 0; y < ov->height && y < FH; y++)
            for (int x = 0; x < ov->width && x < FW; x++) {
                uint8_t *s = ov->pixels + (y * ov->width + x) * 4, *d = bgra + (y * FW + x) * 4;
                for (int ch = 0; ch < 3; ch++)
                    d[ch] = (uint8_t)((s[2 - ch] * s[3] + d[ch] * (255 - s[3])) / 255);
            }
    }
}

static Obj *frame_of(Obj *c)
{
    Obj *f = new_obj(class_named("FrameImage"));
    f->width = FW;
    f->height = FH;
    f->pixels = malloc(FW * FH * 4);
    memcpy(f->pixels, c->pixels, FW * FH * 4);
    return f;
}

static void *capture_thread(void *arg)
{
    Obj *c = arg;
    struct timespec period = { 0, 40 * 1000 * 1000 };
    while (!__atomic_load_n(&c->stop, __ATOMIC_SEQ_CST)) {
        pthread_mutex_lock(&g_lock);
        render(c, ++c->frame_no, c->pixels);
        c->have_frame = 1;
        Obj *frame = frame_of(c);
        pthread_mutex_unlock(&g_lock);
        fire(c, 0, (intptr_t)frame, 0, 0);   /* FrameReceived */
        Release(frame);
        nanosleep(&period, NULL);
    }
    return NULL;
}

static void set_state(Obj *c, int state)
{
    pthread_mutex_lock(&g_lock);
    c->state = state;
    pthread_mutex_unlock(&g_lock);
    fire(c, 1, state, 0, 0);   /* StateChanged */
}

static HRESULT StartCapture(Obj *c)
{
    trace(c, "StartCapture");
    pthread_mutex_lock(&g_lock);
    int unset = !c->xml, busy = c->state != VCS_Stopped;
    pthread_mutex_unlock(&g_lock);
    if (unset) { fire(c, 2, E_FAIL, 0, 0); return E_FAIL; }   /* Error */
    if (busy) return E_FAIL;
    set_state(c, VCS_Starting);
    if (!c->pixels) c->pixels = malloc(FW * FH * 4);
    c->stop = 0;
    set_state(c, VCS_Started);
    pthread_create(&c->thread, NULL, capture_thread, c);
    return S_OK;
}

static HRESULT StopCapture(Obj *c)
{
    trace(c, "StopCapture");
    if (c->state != VCS_Started) return S_OK;
    set_state(c, VCS_Stopping);
    stop_thread(c);
    set_state(c, VCS_Stopped);
    return S_OK;
}

static HRESULT CaptureUpdateOverlays(Obj *c)
{
    trace(c, "UpdateOverlays");
    pthread_mutex_lock(&g_lock);
    if (c->have_frame) render(c, c->frame_no, c->pixels);
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

static HRESULT GetCurrentFrame(Obj *c, void **out)
{
    trace(c, "GetCurrentFrame");
    pthread_mutex_lock(&g_lock);
    *out = c->have_frame ? frame_of(c) : NULL;
    pthread_mutex_unlock(&g_lock);
    return *out ? S_OK : E_FAIL;
}

/* ---- display ---- */

static HRESULT get_VideoCaptureSource(Obj *d, void **out)
{
    trace(d, "get_VideoCaptureSource");
    pthread_mutex_lock(&g_lock);
    if ((*out = d->source)) AddRef(d->source);
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

static HRESULT put_VideoCaptureSource(Obj *d, Obj *source)
{
    trace(d, "put_VideoCaptureSource");
    if (source && source->vtbl != vt_capture) return E_INVALIDARG;
    pthread_mutex_lock(&g_lock);
    if (source) AddRef(source);
    if (d->source) Release(d->source);
    d->source = source;
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

static HRESULT get_ShowMotionZones(Obj *d, short *out) { trace(d, "get_ShowMotionZones"); *out = d->show_zones; return S_OK; }
static HRESULT put_ShowMotionZones(Obj *d, short value) { trace(d, "put_ShowMotionZones"); d->show_zones = value; return S_OK; }

static HRESULT get_Overlays(Obj *d, void **out)
{
    trace(d, "get_Overlays");
    AddRef(d->overlays);
    *out = d->overlays;
    return S_OK;
}

/* Hands the ImageOverlays of the display's collection to its capture source. */
static HRESULT DisplayUpdateOverlays(Obj *d)
{
    void *overlay;
    trace(d, "UpdateOverlays");
    pthread_mutex_lock(&g_lock);
    Obj *c = d->source;
    if (c) {
        clear_items(c);
        for (int k = 0; k < d->overlays->count; k++) {
            if (query(d->overlays->items[k], IID_IImageOverlay, &overlay) != S_OK) continue;
            if (VT(overlay) != vt_overlay || !((Obj *)overlay)->pixels) { RELEASE(overlay); continue; }
            c->items = realloc(c->items, (c->count + 1) * sizeof *c->items);
            c->items[c->count++] = overlay;
        }
        CaptureUpdateOverlays(c);
    }
    pthread_mutex_unlock(&g_lock);
    return S_OK;
}

/* The display has no window here: this plays its mouse, 0 down, 1 up, 2 move (with keys). */
HRESULT PlayMouse(void *display, int event, int x, int y, int keys)
{
    Obj *d = display;
    if (!d || d->vtbl != vt_display || event < 0 || event > 2) return E_INVALIDARG;
    fire(d, event, x, y, keys);
    return S_OK;
}

/* ---- vtables: IUnknown, IDispatch (not called by Mono), then the members in declared order ---- */

#define S(f) (Slot)(f)
#define UNKNOWN_DISPATCH S(QueryInterface), S(AddRef), S(Release), S(NotImpl), S(NotImpl), S(NotImpl), S(NotImpl)
Slot vt_settings[] = { UNKNOWN_DISPATCH, S(GetConfigXml), S(SetConfigXml) };
Slot vt_device[] = { UNKNOWN_DISPATCH, S(GetConfigXml), S(SetConfigXml), S(ShowProperties), S(MakeCopy) };
Slot vt_collection[] = { UNKNOWN_DISPATCH, S(Add), S(Remove), S(RemoveAt), S(Clear) };
Slot vt_utils[] = { UNKNOWN_DISPATCH, S(SetTraceFile), S(SetDeveloperLicenseKey) };
Slot vt_overlay[] = { UNKNOWN_DISPATCH, S(SetImageBufferRGBA) };
Slot vt_frame[] = { UNKNOWN_DISPATCH, S(GetHBitmap) };
Slot vt_capture[] = { UNKNOWN_DISPATCH, S(StartCapture), S(StopCapture), S(GetConfigXml), S(SetConfigXml),
                             S(CaptureUpdateOverlays), S(GetCurrentFrame) };
Slot vt_display[] = { UNKNOWN_DISPATCH, S(get_VideoCaptureSource), S(put_VideoCaptureSource),
                             S(get_ShowMotionZones), S(put_ShowMotionZones), S(get_Overlays), S(DisplayUpdateOverlays) };
Slot vt_cpc[] = { S(CPC_QueryInterface), S(CPC_AddRef), S(CPC_Release), S(NotImpl), S(FindConnectionPoint) };
Slot vt_cp[] = { S(CP_QueryInterface), S(CP_AddRef), S(CP_Release), S(NotImpl), S(NotImpl), S(Advise),
                        S(Unadvise), S(NotImpl) };
