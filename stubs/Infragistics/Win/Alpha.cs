// Stand-in for Infragistics UltraWinTree (Infragistics.Win): how an appearance draws its images.
namespace Infragistics.Win
{
    public enum Alpha
    {
        Default,
        Transparent
    }
}
