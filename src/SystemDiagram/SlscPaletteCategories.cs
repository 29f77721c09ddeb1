namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram
{
    /// <summary>
    /// Palette category for SLSC chassis.
    /// </summary>
    public class SlscChassisPaletteCategory
    {
    }

    /// <summary>
    /// Palette category for SLSC modules.
    /// </summary>
    public class SlscModulePaletteCategory
    {
    }

    /// <summary>
    /// Palette category for SLSC digital I/O modules.
    /// </summary>
    public class SlscDigitalIOPaletteCategory
    {
    }
}
