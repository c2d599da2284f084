// Stand-in for Infragistics UltraWinTree (Infragistics.Win): the appearance settings a control keeps.
namespace Infragistics.Win
{
    /// <summary>
    /// Holds the look given to a control. Only the image alpha is kept.
    /// </summary>
    public class Appearance
    {
        #region fields
        private Alpha m_imageAlpha = Alpha.Default;
        #endregion

        #region properties
        public Alpha ImageAlpha
        {
            get { return m_imageAlpha; }
            set { m_imageAlpha = value; }
        }
        #endregion
    }
}
