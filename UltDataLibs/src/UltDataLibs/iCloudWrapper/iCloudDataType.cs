using System;

namespace UltDataLibs.iCloudWrapper
{
    /// <summary>
    /// The kinds of iCloud data to download, combined as flags.
    /// </summary>
    [Flags]
    public enum iCloudDataType
    {
        Icloud_Data_Type_Contact = 1,
        Icloud_Data_Type_Calendar = 2,
        Icloud_Data_Type_Reminders = 4,
        Icloud_Data_Type_Notes = 8,
        Icloud_Data_Type_Disk = 16,
        ICLOUD_DATA_TYPE_ASSET_FILE = 32,
        Icloud_Data_Type_asset_description = 64,
    }

    /// <summary>
    /// The iCloud categories whose item counts the data selection screen asks for.
    /// </summary>
    public enum iCloudDataNumber
    {
        Disk,
        Photo,
        Note,
        Contact,
        Calendar,
        Reminder,
    }
}
