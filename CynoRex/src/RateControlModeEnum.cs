/*
 * Numbered from 1, so the default value 0 has no name.
 */
namespace CynoRex
{
    public enum RateControlModeEnum
    {
        RATECTRL_CBR = 1,
        RATECTRL_VBR,
    }
}
