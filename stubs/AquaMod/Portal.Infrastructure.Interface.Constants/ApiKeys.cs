// Stand-in for the host application: the keys of the host's request channel.
namespace Portal.Infrastructure.Interface.Constants
{
    public static class ApiKeys
    {
        public const string action = "action";
        public const string numericalGridID = "numericalGridID";
        public const string wellId = "wellId";
        public const string modelRunId = "modelRunId";
        public const string updateMethodIndex = "updateMethodIndex";
    }
}
