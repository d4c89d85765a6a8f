/*
 * Declares query snapshot and saved-view operations and extends ILogicService and IModelNames. The
 * snapshot methods are generic over the model type and take an optional queryContext string.
 */
using System.Collections;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Models
{
    public interface IModelsService : ILogicService, IModelNames
    {
        /// <summary>
        /// Unlike GetQuerySnapshot, this also takes an untyped IEnumerable of extra keys. The
        /// generateAlways and generateAuto flags default to false and true, as in the other
        /// snapshot methods.
        /// </summary>
        IEnumerable<TModel> GetQuerySnapshotWithChanges<TModel>(IEnumerable<TModel> query, IEnumerable additionalKeys, string queryContext = null, bool generateAlways = false, bool generateAuto = true);
        IEnumerable<TModel> GetQuerySnapshot<TModel>(IEnumerable<TModel> query, string queryContext = null, bool generateAlways = false, bool generateAuto = true);
        IEnumerable<TModel> UpdateQuerySnapshot<TModel>(IEnumerable keys, IEnumerable<TModel> query, string queryContext = null, bool generateAlways = false, bool generateAuto = true);
        void DeleteSnapshot(string queryContext = null);
        SavedViewInfo GetSavedViewInfo(int viewId);
        /// <summary>
        /// Returns a SavedViewInfo rather than void.
        /// </summary>
        SavedViewInfo SaveView(SavedViewInfo viewInfo);

        bool IsSnapshotEnabled(string queryContext = null);
        bool IsChangeTrackingSnapshot(string queryContext = null);
    }
}
