using System;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels
{
    public class ContractEditModel
    {
        /// <summary>
        /// The contract types whose custom properties the model shows, where the custom property wizard lays them out.
        /// </summary>
        public int[] SelectedContractTypeIDsForCPW { get; set; }

        public StringWithKey<int> ContractType { get; set; }

        public string Description { get; set; }

        public DateTime? StartDate { get; set; }
    }
}
