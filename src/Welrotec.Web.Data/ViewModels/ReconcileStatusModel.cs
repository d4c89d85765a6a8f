/*
 * Reports the latest licence reconcile: its ID, nullable start and completion times, a status
 * flag, when inventory was last applied, and whether a reconcile is pending.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// The latest license reconcile and inventory update.
    /// </summary>
    public class ReconcileStatusModel
    {
        public int ReconcileId { get; set; }

        public DateTime? LastStarted { get; set; }

        public DateTime? LastCompleted { get; set; }

        public bool Status { get; set; }

        public DateTime? InventoryLastApplied { get; set; }

        public bool HasPendingReconcile { get; set; }
    }
}
