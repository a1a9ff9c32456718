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
        Connection = 0b_0001_0000,
        ScanToAdd = Add,
        Overs = Add,
        AddSsccPage = Add,
        SSCC = Add,
        // The raw code goes to the listener (e.g. a checklist field).
        MissMatch = Input,
        Specific = Input,
        ScanningMaster = Master,
        MasterLabel = Master,
    }
}
