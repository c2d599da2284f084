// Stand-in for the host application: the settings bag that a wizard and its pages share.
using System.Collections.Generic;

namespace Velroren.Welnenex.AquaMod.Backbone
{
    /// <summary>
    /// A string-keyed bag of values. Reading a key that was never written gives null.
    /// </summary>
    public class LightWeightSettings
    {
        #region fields
        private Dictionary<string, object> m_values = new Dictionary<string, object>();
        #endregion

        #region public properties
        public object this[string key]
        {
            get
            {
                object value;
                m_values.TryGetValue(key, out value);
                return value;
            }
            set
            {
                m_values[key] = value;
            }
        }
        #endregion
    }
}
