using System;

namespace GalveTix.Database.API
{
    /// <summary>
    /// A transaction begun by <see cref="IDatabaseTransaction.DoTransaction"/>: committed by
    /// <see cref="Commit"/>, rolled back when disposed before that.
    /// </summary>
    public sealed class DatabaseTransactionScope : IDisposable
    {
        private readonly Action m_Commit;
        private readonly Action m_Rollback;
        private bool m_Done;

        public DatabaseTransactionScope(Action commit, Action rollback)
        {
            m_Commit = commit;
            m_Rollback = rollback;
        }

        public void Commit()
        {
            m_Done = true;
            m_Commit();
        }

        public void Dispose()
        {
            if (!m_Done)
            {
                m_Done = true;
                m_Rollback();
            }
        }
    }
}
