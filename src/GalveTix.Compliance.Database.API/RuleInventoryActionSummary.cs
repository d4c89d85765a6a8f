namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// What the summaries of the inventory rules' actions on devices count.
    /// </summary>
    public enum RuleInventoryActionSummary
    {
        Devices = 1,
        Devices_With_No_Activity = 2,
        Any_Rule_Activity = 3,
        Any_Rule_Activity_Detailed = 4,
        Any_Rule_Remote_Inventory_Activity = 10,
        Any_Rule_Remote_Inventory_Activity_Detailed = 11
    }
}
