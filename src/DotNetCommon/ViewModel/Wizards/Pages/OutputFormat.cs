/*
 * Names three output image formats, implicitly valued MDX 0, MDS 1 and ISO 2.
 */
using EngineLib;


namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public enum OutputFormat
    {
        MDX,
        MDS,
        ISO
    }
}
