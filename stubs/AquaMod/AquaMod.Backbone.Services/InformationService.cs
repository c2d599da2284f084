// Stand-in for the host application: a service that keeps bags of objects by id, so that steps which
// share only ids (e.g. the pages of a wizard) can pass objects to each other.
using System;
using System.Collections.Generic;

namespace Velroren.Welnenex.AquaMod.Backbone.Services
{
    public class InformationService
    {
        #region fields
        private Dictionary<Guid, Dictionary<Guid, object>> m_bags = new Dictionary<Guid, Dictionary<Guid, object>>();
        #endregion

        #region public methods
        /// <summary>
        /// Gives the bag of that id; an empty bag is created and kept on the first request.
        /// </summary>
        public Dictionary<Guid, object> GetBag(Guid bagId)
        {
            Dictionary<Guid, object> bag;
            if (!m_bags.TryGetValue(bagId, out bag))
            {
                bag = new Dictionary<Guid, object>();
                m_bags[bagId] = bag;
            }
            return bag;
        }

        public void Remove(Guid bagId)
        {
            m_bags.Remove(bagId);
        }
        #endregion
    }
}
