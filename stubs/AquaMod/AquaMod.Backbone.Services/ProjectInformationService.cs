// Stand-in for the host application: the service that tells the plug-ins about the open project.
using Velroren.Welnenex.AquaMod.Business.Model;

namespace Velroren.Welnenex.AquaMod.Backbone.Services
{
    public interface IProjectInformationService
    {
        Project ProjectSettings { get; }
    }

    public class ProjectInformationService : IProjectInformationService
    {
        public ProjectInformationService(Project project)
        {
            ProjectSettings = project;
        }

        public Project ProjectSettings { get; private set; }
    }
}
