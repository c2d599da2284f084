// Stand-in for the host application: the host's helpers for messages, folders and deleting plug-ins.
using System;
using System.IO;
using System.Windows.Forms;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Utils
{
    public static class Util
    {
        /// <summary>
        /// The host's main window, set by the host's part.
        /// </summary>
        public static Form MainForm { get; set; }

        /// <summary>
        /// The project's data folder, set by the host's part.
        /// </summary>
        public static string ProjectDataDir { get; set; }

        public static Form GetMainForm()
        {
            return MainForm;
        }

        public static void ShowErrorMsg(string message)
        {
            MessageBox.Show(MainForm, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Asks the question of the text key with Yes and No.
        /// </summary>
        public static DialogResult ShowConfirmMsg2Code(string code)
        {
            return MessageBox.Show(MainForm, AquaModResourceManager.GetResString(code), "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Unregisters the plug-in and removes it from the plug-in manager; false when it is unknown.
        /// </summary>
        public static bool DeletePlugin(Guid id, bool unregister)
        {
            return ((PluginManager)Container.GetService<IPluginManager>()).Delete(id, unregister);
        }

        public static bool DeletePlugin(object plugin, bool unregister)
        {
            return DeletePlugin(((IIdentifiable)plugin).Id, unregister);
        }

        /// <summary>
        /// The folder a model engine runs in: the project data folder, the model id, the engine
        /// family and the engine. Created only when asked.
        /// </summary>
        public static string GetEngineRunFolder(Guid modelId, string engineFamily, string engine, bool create)
        {
            string folder = Path.Combine(ProjectDataDir, modelId.ToString(), engineFamily, engine);
            if (create)
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }
    }

    public static class ArrayExtensions
    {
        public static T[] ArrayCopy<T>(this T[] array)
        {
            return (T[])array.Clone();
        }
    }

    /// <summary>
    /// The project's coordinate system.
    /// </summary>
    public class CoordinateSystem
    {
        public CoordinateSystem(Coordinate coordinate)
        {
            Coordinate = coordinate;
        }

        public Coordinate Coordinate { get; private set; }
    }

    public class Coordinate
    {
        public Coordinate(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }
}
