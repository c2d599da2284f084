/*
 * Represents a located point (X, Y, Z) that holds observations keyed by Guid, together with an
 * identity, caption, description and start date. Observations are stored as object. AddObservation
 * keeps the first entry for an id, and lookups by id or index return null instead of throwing.
 * Enumeration casts each stored value to Observation, so any other stored type throws
 * InvalidCastException while iterating.
 */
using System;
using System.Linq;
using Velroren.Welnenex.AquaMod.Interface;
using System.Collections.Generic;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    [Serializable]
    public class ObservationPoint: IObservationPoint, System.Collections.Generic.IEnumerable<Observation>
    {
        #region fields

        /// <summary>
        /// The constructor replaces this initializer with a new Guid.
        /// </summary>
        Guid m_id = Guid.Empty;
        string m_name = String.Empty;
        string m_description = String.Empty;

        double m_x;
        double m_y;
        double m_z;
        
        /// <summary>
        /// Values are typed object, and only enumeration requires them to be Observation.
        /// </summary>
        Dictionary<Guid, object> m_obsCollection;

        DateTime m_startDate;
        #endregion

        #region constructor

        public ObservationPoint()
        {
            m_id = Guid.NewGuid();
            m_obsCollection = new Dictionary<Guid, object>();
        }

        #endregion


        #region public properties

        public double X
        {
            get { return m_x; }
            set { m_x = value; }
        }
        public double Y
        {
            get { return m_y; }
            set { m_y = value; }
        }
        public double Z
        {
            get { return m_z; }
            set { m_z = value; }
        }


        /// <summary>
        /// If the id is already present, the existing entry stays and the new one is dropped
        /// without notice.
        /// </summary>
        public void AddObservation(Guid id, object obs)
        {
            if (!m_obsCollection.ContainsKey(id))
            {
                m_obsCollection.Add(id, obs);
            }
        }

        public void RemoveObservation(Guid id)
        {
            m_obsCollection.Remove(id);
        }

        public object GetObservationById(Guid id)
        {
            object obs;

            try
            {
                // A missing key throws KeyNotFoundException, which is caught below and turned into
                // a null result.
                obs = m_obsCollection[id];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }

            return obs;
        }


        /// <summary>
        /// The index follows the dictionary's enumeration order, which after removals need not
        /// match insertion order. ElementAt walks from the start each time. With three
        /// observations, index 3 or -1 returns null.
        /// </summary>
        public object GetObservationByIndex(int index)
        {
            if ((index < 0) || (index >= m_obsCollection.Count))
            {
                return null;
            }
            return m_obsCollection.ElementAt(index).Value;
        }


        public int ObservationCount
        {
            get
            {
                return m_obsCollection.Count;
            }
        }
        
        /// <summary>
        /// Nothing in this class sets the start date, so it stays DateTime.MinValue until a caller
        /// assigns it.
        /// </summary>
        public DateTime StartDate
        {
            get { return m_startDate; }
            set { m_startDate = value; }
        }
        #endregion

        #region IIdentifiable Members

        public Guid Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public String Caption
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public String Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        #endregion

        #region IEnumerable<Observation> Members
        /// <summary>
        /// The iterator runs lazily, so adding or removing observations during a foreach throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<Observation> GetEnumerator()
        {
            foreach (KeyValuePair<Guid, object> entry in m_obsCollection)
            {
                yield return (Observation)entry.Value;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
