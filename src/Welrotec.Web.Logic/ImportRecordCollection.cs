/*
 * A plain list of imported records, as returned by ImportHelper.RunImport.
 */
using System.Collections.Generic;
using Welrotec.Web.Logic;

namespace Welrotec.Web.Logic
{
    public class ImportRecordCollection:List<ImportRecord>
    {
    }
}
