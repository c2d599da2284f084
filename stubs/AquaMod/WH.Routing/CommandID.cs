// Stand-in for the host application: the commands of the host's request channel.
namespace WH.Routing
{
    public enum CommandID
    {
        CmdDeleteModelRun = 200
    }
}
