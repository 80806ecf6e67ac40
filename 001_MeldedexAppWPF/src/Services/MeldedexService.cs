/*
 * Holds shared static access to an SDK instance and a database selector that is built over the
 * shared DbContext instance on first read.
 */
using Meldedex.DataAccess;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.App.WPF.Services
{
    public class MeldedexService
    {
        public static IMeldedexSdk? sdk { get; set; }
        private static IDbSelector? _db;
        public static IDbSelector Db
        {
            get
            {
                if (_db == null)
                {
                    _db = new DbSelector(DbContext.Instance);
                }
                return _db;
            }
            // After this setter runs, the getter returns the assigned value and builds nothing.
            internal set
            {
                _db = value;
            }
        }


    }
}
