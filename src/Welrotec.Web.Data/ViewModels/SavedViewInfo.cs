using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Configuration;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A saved view of a list: its title, description, address, folder and access, the settings context of the list
    /// it was saved from, and the list's filter parameters (as values to save, or as the JSON text saved).
    /// </summary>
    public class SavedViewInfo
    {
        public SavedViewInfo()
        {
            FilterParams = new Dictionary<string, object>();
        }

        public int? ViewId { get; set; }

        /// <summary>
        /// Whether the view is not saved yet.
        /// </summary>
        public bool IsNew
        {
            get { return !ViewId.HasValue; }
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public string ViewUrl { get; set; }

        public int? FolderId { get; set; }

        public SavedViewAccess Access { get; set; }

        public string SettingsContext { get; set; }

        public IDictionary<string, object> FilterParams { get; set; }

        public string FilterParamsJson { get; set; }

        /// <summary>
        /// Sets the filter parameter named by an operator setting's key.
        /// </summary>
        public void SetFilterParam<T>(Expression<Func<ISystemSettingKeys, T>> key, T value)
        {
            FilterParams[Conversion.GetExpressionText(key)] = value;
        }
    }
}
