/*
 * Holds shared integer and string constants for the SLSC bus type, vendor number and expert name.
 */
namespace NationalInstruments.Slsc.SystemDesign.SystemModel
{
    internal static class SlscConstants
    {
        public const int SlscBusType = 16;
        public const int SetVendorNumber = 0xE86B;
        public const string SlscExpertName = "slsc";
    }
}
