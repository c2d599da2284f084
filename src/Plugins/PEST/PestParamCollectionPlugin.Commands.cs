/*
 * Part of the plugin that holds the PEST parameters of conceptual model m_cmId. DoCommand reacts
 * to message bus events. When the ignored parameters of a pilot point change, it adds a parameter
 * for each parameter name not yet present, gives it zones and announces it, then requests a pilot
 * point update. When a zone's geometry changes, it adds that zone to every parameter in m_idList.
 * When a new schema lists this plugin as an input, it replaces the plugin's children.
 * MakeActionList turns the methods marked [Action] into action handlers by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Data;
using System.Windows.Forms;

using CSLA = Csla;
using Velroren.Welnenex.Aqualego.Infrastructure.Extensions;

using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod;
using Velroren.Welnenex.AquaMod.Storage;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Business.Plugins.ConceptualModelPlugin;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Business.Utils;

using Unity;
using Portal.Infrastructure.Interface;
using WH.Common;

namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
	public partial class PestParamCollectionPlugin : CSLA.BusinessBase<PestParamCollectionPlugin>, IPlugin
	{
		#region Event handler block

		void DoCommand(IEvent eventArg)
		{
            // The plugin manager is looked up on the first event and reused after that.
            if (m_pluginManager == null)
            {
                m_pluginManager = Container.GetService<IPluginManager>();
            }

            switch (eventArg.Type)
			{
                case Event_Type.PestPilotPointsIgnoredParametersChanged:
                    // Events for other conceptual models are ignored; the Id attribute must hold a
                    // Guid.
                    if (((Guid)eventArg.GetAttribute(Event_Attr_List.Id)) != m_cmId)
                    {
                        break;
                    }

                    IPilotPoint p = (IPilotPoint)eventArg.GetAttribute(Event_Attr_List.PestPilotPointData);
                    // Each parameter name is matched against ParamType by a linear scan of the
                    // collection. For example, if the names are A and B and the collection already
                    // holds A, only a parameter for B is created.
                    foreach (String s in p.Parameters)
                    {
                        bool found = false;
                        for (int i = 0; i < Count; i++)
                        {
                            IPestParameter param = (IPestParameter) GetObjectByIndex(i);
                            if (param.ParamType.Equals(s))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            IPestParameter newParam = m_pluginManager.InstantiatePlugin(PluginType.PEST_OPTIMIZATION_PARAMETER) as IPestParameter;
                            newParam.ParamType = s;
                            newParam.ParentCM = m_cmId;
                            ((IIdentifiable)newParam).Description = GetParamDesc(s);
                            ((IIdentifiable)newParam).Caption = ((IIdentifiable)newParam).Description;
                            // Recording the id here lets later zone geometry changes reach this
                            // parameter (see PestPropertyZoneGeometryChanged below).
                            m_idList.Add(((IIdentifiable)newParam).Id);

                            //Create param zones for all zones already created for this parameter
                            IModel model = (m_pluginManager.GetObjectById(m_cmId) as IPlugin).Model;
                            // Only the first IPestOptimizationModel in the model is used.
                            IPestOptimizationModel opt = null;
                            for (int i = 0; i < model.Count; i++)
                            {
                                object obj = model.GetObjectByIndex(i);
                                if (obj is IPestOptimizationModel)
                                {
                                    opt = (IPestOptimizationModel)obj;
                                    break;
                                }
                            }

                            // If there is no optimization model or it has no zones, the parameter
                            // is created without parameter zones.
                            if (opt != null && opt.PestZones != null)
                            {
                                ((IPestZones)opt.PestZones).AddParamZones(s);
                            }

                            // One event is sent for each created parameter, and it carries the
                            // parameter object itself.
                            Event eventNotification = new Event(this, Event_Type.PestPilotPointsParameterAdded);
                            eventNotification.SetAttribute(Event_Attr_List.Sender, Id);
                            eventNotification.SetAttribute(Event_Attr_List.PestPilotPointType, newParam);
                            MessageBus.Instance().SendEvent(eventNotification);
                        }
                    }

                    //Update pilot point data
                    Event e = new Event(this, Event_Type.PestPilotPointsRequestUpdate);
                    // The update request is sent once for each event, even when no parameter was
                    // created.
                    e.SetAttribute(Event_Attr_List.PestPilotPointData, p);
                    e.SetAttribute(Event_Attr_List.Sender, Id);
                    e.SetAttribute(Event_Attr_List.Id, m_cmId);
                    MessageBus.Instance().SendEvent(e);
                    break;
                case Event_Type.PestPropertyZoneGeometryChanged:
                    // Unlike the pilot point case, this check compares against the current
                    // conceptual model, not against an id in the event.
                    Guid cmId = ((IIdentifiable)Container.GetService<ICMManager>().CurrentCM).Id;
                    if (m_cmId != cmId)
                    {
                        break;
                    }

                    IPropertyZone propertyZone = (IPropertyZone)eventArg.GetAttribute(Event_Attr_List.IPropertyZoneGeometry);
                    // Only parameters whose ids are in m_idList receive the zone.
                    foreach (Guid id in m_idList)
                    {
                        IPestParameter parameter = (IPestParameter)m_pluginManager.GetObjectById(id);
                        parameter.AddParamZone(propertyZone);
                    }
                    break;
                case Event_Type.PestNewSchemaCreated:
                    List<Guid> pluginIds = PluginQueries.GetInputPlugins((Guid)eventArg.GetAttribute(Event_Attr_List.SchemaId), new PluginType[] { PluginType.PestCMData }).Select(id => id).ToList();

                    // The event is acted on only when this plugin is one of the schema's
                    // PestCMData input plugins.
                    if (!pluginIds.Contains(Id))
                    {
                        break;
                    }

                    ((IPluginContainer)this).Clear();

                    // The children were cleared just before, so this list replaces them rather
                    // than adding to them; the attribute must hold a List<Guid>.
                    foreach (Guid childId in (List<Guid>)eventArg.GetAttribute(Event_Attr_List.BusinessObjects))
                    {
                        ((IPluginContainer)this).Add(childId);
                    }
                    break;
            }

        }

        #endregion

		#region Settings block

		/// <summary>
		/// implements action "ViewEdit Settings"
		/// </summary>
		[Action(Action_Type.Settings, "Object Settings")]
		internal void Settings()
		{
			try
			{
				CreateSettings();

				// provide default style settings for active viewer

				IViewer topmostViewer = Container.GetService<IPluginManager>().CurrentView as IViewer;

				// Style settings are prepared only when the topmost view is a model that contains
				// this object.
				if (topmostViewer is IModel && ((IModel)topmostViewer).GetObjectById(m_id) != null)
					topmostViewer.PrepareStyleSettings(this);
			}
			catch (Exception ex)
			{
				// The error is logged and shown to the user, not rethrown.
				Logger.LogException(ex);
				Util.ShowErrorMsg(AquaModResourceManager.GetResString("Error_Settings_CannotShowSettings"));
			}
		}

		private DataObjectSettings DataSettings
		{
			get
			{
				// The settings object is created on first access and then reused.
				if (m_dataSettings == null)
				{
					m_dataSettings = new DataObjectSettings();
				}

				return m_dataSettings;
			}
		}
		
		#endregion

		#region private methods

		#region Infrastructure.Init()
		/// <summary>
		/// kind of a constructor , called only once
		/// </summary>
		private void InfrastructureInit()
		{
			MakeActionList();
		}
		private void MakeActionList()
		{

			m_actionList = new ActionList("PestParamCollectionPlugin", System.Reflection.Assembly.GetExecutingAssembly());

			// Public and non-public instance methods are searched, but only those that declare
			// ActionAttribute themselves, because inherited attributes are not looked up.
			foreach(MethodInfo method in this.GetType().GetMethods(
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(
				mi => mi.GetCustomAttributes(typeof(ActionAttribute),false).Length > 0))
			{
                // These two marked methods are left out of the action list by name.
                if ((method.Name == "ViewEditDispersionParameters") || (method.Name == "Export"))
                    continue;
				// A method without parameters becomes an ActionHandler and a method with one
				// parameter becomes an ActionHandler2. CreateDelegate throws if the method's
				// signature does not fit that delegate. Any other parameter count stops the list
				// building with an exception.
				if(method.GetParameters().Length == 0)
				{
					m_actionList.AddAction((ActionHandler)Delegate.CreateDelegate(
						typeof(ActionHandler), this, method));

				}
				else if(method.GetParameters().Length == 1)
				{
					m_actionList.AddAction2((ActionHandler2)Delegate.CreateDelegate(
						typeof(ActionHandler2), this, method));
				}
				else
				{
					throw new ApplicationException(String.Format("Incorrect number of parameters in Action method - expected: 0 or 1, actual {0}",method.GetParameters().Length));
				}
			}
		}

		private void ClearViewerSettingsGuiTemplate(ObjectSettings settings)
		{
			// When there is no template this does nothing; otherwise it removes the Style node and
			// detaches the viewer.
			GuiTemplate t = settings.GuiTemplate;

			if (t == null)
			{
				return;
			}

			t.RemoveNode("/Style");
			t.Viewer = null;
		}

		#endregion Infrastructure.Init()
		#endregion	// private methods
	}
}
