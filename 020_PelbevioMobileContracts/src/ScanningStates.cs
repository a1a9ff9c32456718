using System;

namespace Pelbevio.Mobile.Contracts
{
    /// <summary>
    /// All is every flag combined: 1 | 2 | 4 | 8 = 15.
    /// </summary>
    [Flags]
    public enum ScanningStates
    {
        Default = 0b_0000_0001,
        Add = 0b_0000_0010,
        Input = 0b_0000_0100,
        Master = 0b_0000_1000,
        All = 0b_0000_1111,
    }
}
