// Stand-in for the host application: the host's progress bar, here a ProgressBar control.
using System;
using System.Windows.Forms;

namespace Velroren.Welnenex.AquaMod.Business.Utils
{
    public class ProgressBarHelper
    {
        private readonly ProgressBar m_bar;

        public ProgressBarHelper(ProgressBar bar)
        {
            m_bar = bar;
        }

        public bool Visible
        {
            get { return m_bar.Visible; }
            set { m_bar.Visible = value; }
        }

        public void Init(double minimum, double maximum)
        {
            m_bar.Minimum = (int)minimum;
            m_bar.Maximum = (int)Math.Ceiling(maximum);
            m_bar.Value = m_bar.Minimum;
        }

        public void Increase()
        {
            if (m_bar.Value < m_bar.Maximum)
            {
                m_bar.Value++;
            }
        }
    }
}
