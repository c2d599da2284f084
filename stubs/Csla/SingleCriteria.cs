// Stand-in for CSLA .NET: a criteria object carrying one value, for business type T.
using System;

namespace Csla
{
    [Serializable]
    public class SingleCriteria<T, K>
    {
        private K m_value;

        public SingleCriteria(K value)
        {
            m_value = value;
        }

        public K Value
        {
            get { return m_value; }
        }
    }
}
