using System;
using System.Collections;
using System.Collections.Generic;

namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The names of view model objects by their keys.
    /// </summary>
    public interface IModelNames
    {
        /// <summary>
        /// The names of the objects of the model with the keys, in name order.
        /// </summary>
        IEnumerable<string> GetModelNames<TModel>(IEnumerable keys);

        /// <summary>
        /// The names of the objects of the model class with the keys, in name order.
        /// </summary>
        IEnumerable<string> GetModelNames(Type modelType, IEnumerable keys);
    }
}
