/*
 * Wizard state that, when the user finishes forward with triangulation chosen as the infilling
 * option, generates pilot points for each selected zone from the points of the selected pilot
 * point objects. Start first fills in any missing settings, so the casts in Finish find a value
 * under every key. GeneratePilotPointByTriangulation finds the optimization model under the PEST
 * parameter's parent CM and pools every selected pilot point coordinate. For each zone it runs a
 * PilotPointTriangulationCreator, wraps the derived points in a new PilotPointPlugin with a
 * parameter range, adds it to that model and announces it on the message bus. A failure is logged
 * and shown for that zone alone, and the loop moves on to the next zone.
 */
using System;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;
using WH.Common;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Business.Managers;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Wizard state for the pilot point generation parameters.
    /// </summary>	
    public class PPGenerationParametersState : WizardState
    {
        public PPGenerationParametersState(object control)
            : base(control)
        {
        }

        public override void Start(bool goNext, ref LightWeightSettings settings)
        {
            // Defaults are written before base.Start is called, so every key read later in Finish
            // already holds a value.
            InitializeSettings(ref settings);
            base.Start(goNext, ref settings);
        }

        public override void Finish(bool goNext, ref LightWeightSettings settings)
        {
            base.Finish(goNext, ref settings);
            // The base finish runs first; generation happens only when moving forward and the
            // stored infilling option equals Triangulation.
            if ((goNext == true) && ((int)settings[PpGenerationWizardSettingsStrings.InfillingOption] == (int)InfillingOptionTypes.Triangulation))
            {
                GeneratePilotPointByTriangulation(settings);
            }
        }

        private void GeneratePilotPointByTriangulation(LightWeightSettings settings)
        {
            Guid[] pilotPointIDs = (Guid[])settings[PpGenerationWizardSettingsStrings.PilotPoints];
            Guid[] zoneIDs = (Guid[])settings[PpGenerationWizardSettingsStrings.Zones];

            // With no pilot points or no zones nothing is generated; InitializeSettings makes both
            // empty arrays by default, so this is the path taken when the user selected none.
            if (pilotPointIDs.Length != 0 && zoneIDs.Length != 0)
            {
                // At least one of the midpoint and center point flags must be on; with both off
                // the method does nothing.
                if (((bool)settings[PpGenerationWizardSettingsStrings.MidPoint]) || ((bool)settings[PpGenerationWizardSettingsStrings.CenterPoint]))
                {
                    IPestParameter pestParameter = Container.GetService<IPluginManager>().GetObjectById((Guid)settings[PpGenerationWizardSettingsStrings.PestParam]) as IPestParameter;

                    IModel ppModel = null;
                    IPlugin plugin = Container.GetService<IPluginManager>().GetObjectById(pestParameter.ParentCM) as IPlugin;
                    IPestOptimizationModel optModel = null;
                    if (plugin != null)
                    {
                        IModel parentModel = plugin.Model;
                        // The first optimization model found among the children of the parameter's
                        // CM receives the new pilot points.
                        for (int i = 0; i < parentModel.Count; i++)
                        {
                            object child = parentModel.GetObjectByIndex(i);

                            if (child is IPestOptimizationModel)
                            {
                                optModel = (IPestOptimizationModel)child;
                                break;
                            }
                        }

                        // New plugins are added to the PilotPoints collection of the optimization
                        // model found above.
                        ppModel = optModel.PilotPoints;
                    }

                    for (int i = 0; i < zoneIDs.Length; i++)
                    {
                        var zoneId = zoneIDs[i];
                        IPropertyZone zone = Container.GetService<IPluginManager>().GetObjectById(zoneId) as IPropertyZone;

                        // A fresh list is built for each zone, but it always holds the same pooled
                        // points: every point of every selected pilot point object, in selection
                        // order.
                        PointListData pointListData = new PointListData();

                        for (int j = 0; j < pilotPointIDs.Length; j++)
                        {
                            var pilotPointId = pilotPointIDs[j];
                            IPilotPoint selectedPP = Container.GetService<IPluginManager>().GetObjectById(pilotPointId) as IPilotPoint;

                            for (int z = 0; z < selectedPP.Count; z++)
                            {
                                IPoint selectedPoint = selectedPP.GetPoint(z);
                                pointListData.Add(selectedPoint);
                            }
                        }

                        try
                        {
                            PilotPointTriangulationCreator triangulationCreator = new PilotPointTriangulationCreator(
                                zone, 
                                pointListData,
                                ((bool)settings[PpGenerationWizardSettingsStrings.MidPoint]),
                                ((bool)settings[PpGenerationWizardSettingsStrings.CenterPoint]));
                            // Feedback goes to the form hosting the wizard control when there is
                            // one; without a control no receiver is set.
                            if (m_control != null)
                            {
                                triangulationCreator.FeedBackReceiver = ((UserControl)m_control).ParentForm;
                            }
                            IPoints derivedPoints = triangulationCreator.Create();
                            // The caption joins the parameter description, the zone caption and a
                            // localized suffix with underscores, e.g. description "Kx" and zone
                            // "Zone1" give "Kx_Zone1_" followed by the resource text.
                            PilotPointPlugin ppObj = new PilotPointPlugin();

                            ((IIdentifiable)ppObj).Caption = ((IIdentifiable)pestParameter).Description + "_" + zone.Caption + "_" + AquaModResourceManager.Instance().GetString("TriangulationGenerated");

                                // Default bounds are 1e-12 to 100000; parameter types "ss" and
                                // "sy" use 0 to 1 instead, and string.Equals compares ordinally,
                                // so the match is case-sensitive.
                                Double minValue = 1e-12;
                                Double maxValue = 100000d;

                                if (pestParameter.ParamType.Equals("ss") || pestParameter.ParamType.Equals("sy"))
                                {
                                    minValue = 0d;
                                    maxValue = 1d;
                                }

                                ppObj.AddParameter(pestParameter.ParamType, PestRangeMethod.ManuallySpecified, minValue, maxValue);


                            // Points are added and settings initialized before the plugin joins
                            // the model and the creation event is sent.
                            ppObj.Add(derivedPoints);
                            ppObj.InitializeSettings();
                            ppModel.Add(ppObj);

                            // The event carries the new plugin, the CM plugin's id as source and
                            // the id of the optimization model's PEST parameter collection as
                            // parent.
                            Event ev = new Event(this, Event_Type.PESTPilotPointCreated);
                            ev.SetAttribute(Event_Attr_List.Object_ID, ppObj);
                            ev.SetAttribute(Event_Attr_List.Source_ID, ((IIdentifiable)plugin).Id);
                            ev.SetAttribute(Event_Attr_List.Parent_ID, ((IIdentifiable)optModel.PestParameters).Id);
                            MessageBus.Instance().SendEvent(ev);

                        }
                        catch (ApplicationException ex)
                        {
                            // An ApplicationException skips only the current zone; the remaining
                            // zones are still processed.
                            Logger.LogException(ex);
                            string msg = AquaModResourceManager.Instance().GetString("GeneratePilotPointByTriangulation_ApplicationException");
                            ShowMessage(msg);
                        }
                        catch (ArgumentException ex)
                        {
                            // The zone caption is prefixed to the logged message so the failing
                            // zone can be identified.
                            Logger.LogException(ex, zone.Caption + " " + ex.Message);

                            string msg = AquaModResourceManager.Instance().GetString("GeneratePilotPointByTriangulation_ArgumentException");
                            ShowMessage(msg);

                        }
                    }
                }
            }
        }
        //
        // Initialize the settings
        //
        private void InitializeSettings(ref LightWeightSettings settings)
        {
            // Each key is set only when absent, so values already present are kept. Defaults are
            // midpoint off, center point on, no zones or pilot points, and a new random id for the
            // PEST parameter.
            if (settings[PpGenerationWizardSettingsStrings.MidPoint] == null)
            {
                settings[PpGenerationWizardSettingsStrings.MidPoint] = false;
            }
            if (settings[PpGenerationWizardSettingsStrings.CenterPoint] == null)
            {
                settings[PpGenerationWizardSettingsStrings.CenterPoint] = true;
            }
            if (settings[PpGenerationWizardSettingsStrings.Zones] == null)
            {
                settings[PpGenerationWizardSettingsStrings.Zones] = new Guid[0];
            }
            if (settings[PpGenerationWizardSettingsStrings.PilotPoints] == null)
            {
                settings[PpGenerationWizardSettingsStrings.PilotPoints] = new Guid[0];
            }
            if (settings[PpGenerationWizardSettingsStrings.PestParam] == null)
            {
                settings[PpGenerationWizardSettingsStrings.PestParam] = Guid.NewGuid();
            }
        }
    }
}
