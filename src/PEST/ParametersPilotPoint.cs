/*
 * Pairs one pilot point plugin with two settable flags, UsedInOpt and UsedInView, which start
 * false. Caption is read from the plugin on every call rather than stored, so it follows the
 * plugin and needs a non-null plugin.
 */
using System;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    class ParametersPilotPoint
    {
        private bool m_usedInOpt;
        private bool m_usedInView;
        PilotPointPlugin m_plugin;

        public ParametersPilotPoint(PilotPointPlugin plugin)
        {
            m_plugin = plugin;
        }

        #region Properties

        public PilotPointPlugin Plugin
        {
            get { return m_plugin; }
        }

        public String Caption
        {
            get { return m_plugin.Caption; }
        }

        public bool UsedInOpt
        {
            get { return m_usedInOpt; }
            set { m_usedInOpt = value; }
        }

        public bool UsedInView
        {
            get { return m_usedInView; }
            set { m_usedInView = value; }
        }
        #endregion
    }
}
