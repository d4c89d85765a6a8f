namespace Welrotec.Web.Data.ViewModels.Licenses.PVU
{
    /// <summary>
    /// PVU consumption of a licence by the source of its inventory.
    /// </summary>
    public class PvuConsumptionBySourceModel
    {
        public int ConsumedFromILMT { get; set; }

        public int ConsumedFromOther { get; set; }
    }
}
