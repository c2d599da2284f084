// Stand-in for the host application: the grid interfaces of the host's semantic model.
using System;
using Velroren.Welnenex.AquaMod.Interface;

namespace Evnevel.Business.Services.ApiInterface.SemanticModelInterface
{
    public interface ICellCenteredGrid
    {
        int Rows { get; }
        int Columns { get; }
        double[] X { get; }
        double[] Y { get; }
        double[] Dx { get; }
        double[] Dy { get; }
        double[,,] Elevation { get; }
        bool TryPointToLayerRowColumn(double x, double y, double z, out Tuple<int, int, int> layerRowColumn);
    }

    public interface IGrid3DContainer<T> : IModel
    {
    }

    public interface IDataCube
    {
    }

    public interface IGridMapper
    {
    }
}
