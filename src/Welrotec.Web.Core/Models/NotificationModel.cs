using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// An alert about an object, as its edit page shows it; the operator may ignore it.
    /// </summary>
    public class NotificationModel
    {
        public int AlertID { get; set; }

        public int AlertTypeID { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }

        public bool Ignored { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// The notifications of the alerts.
        /// </summary>
        public static List<NotificationModel> FillNotifications(IEnumerable<AlertInfo> alerts)
        {
            return alerts.Select(a => new NotificationModel
            {
                AlertID = a.AlertID,
                AlertTypeID = a.AlertTypeID,
                Name = a.AlertTypeName,
                Message = a.AlertMessage,
                Ignored = a.Ignored,
                CreationDate = a.CreationDate
            }).ToList();
        }
    }
}
