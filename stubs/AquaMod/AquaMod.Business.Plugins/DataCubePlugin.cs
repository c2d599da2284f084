// Stand-in for the host application: a numerical grid plug-in holding a cell-centred grid.
using System;
using Evnevel.Business.Services.ApiInterface.SemanticModelInterface;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Plugins
{
    [Serializable]
    public class DataCubePlugin : HostPlugin, IGrid3DContainer<double>, IDataCube
    {
        private readonly CellCenteredGrid m_grid;

        public DataCubePlugin(string caption, CellCenteredGrid grid)
            : base(PluginType.NumericalGrid, caption)
        {
            m_grid = grid;
            Add(grid);
        }

        public object[] GetObject(string key)
        {
            return key == "CellCenteredGrid" ? new object[] { m_grid } : null;
        }
    }

    /// <summary>
    /// A grid of columns and rows given by their centres and widths, with layer surfaces:
    /// Elevation[l, r, c] is the top of layer l and Elevation[l + 1, r, c] its bottom.
    /// </summary>
    [Serializable]
    public class CellCenteredGrid : ICellCenteredGrid
    {
        public CellCenteredGrid(double[] x, double[] dx, double[] y, double[] dy, double[,,] elevation)
        {
            X = x;
            Dx = dx;
            Y = y;
            Dy = dy;
            Elevation = elevation;
        }

        public int Rows
        {
            get { return Y.Length; }
        }

        public int Columns
        {
            get { return X.Length; }
        }

        public int Layers
        {
            get { return Elevation.GetLength(0) - 1; }
        }

        public double[] X { get; private set; }
        public double[] Y { get; private set; }
        public double[] Dx { get; private set; }
        public double[] Dy { get; private set; }
        public double[,,] Elevation { get; private set; }

        public bool TryPointToLayerRowColumn(double x, double y, double z, out Tuple<int, int, int> layerRowColumn)
        {
            layerRowColumn = null;
            int column = Find(X, Dx, x);
            int row = Find(Y, Dy, y);
            if (column < 0 || row < 0)
            {
                return false;
            }
            for (int layer = 0; layer < Layers; layer++)
            {
                if (z <= Elevation[layer, row, column] && z > Elevation[layer + 1, row, column])
                {
                    layerRowColumn = new Tuple<int, int, int>(layer, row, column);
                    return true;
                }
            }
            return false;
        }

        private static int Find(double[] centres, double[] widths, double value)
        {
            for (int i = 0; i < centres.Length; i++)
            {
                if (value >= centres[i] - widths[i] / 2 && value <= centres[i] + widths[i] / 2)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
