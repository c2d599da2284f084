/*
 * Gathers well data sources and turns them into observation groups, one group for each observation
 * kind found among them. Add accepts only IWells sources that report head or concentration
 * observations, and it rejects a source it already holds. CreateObservations finds the kinds
 * present and gets a plugin manager from the service container. For each kind it creates a
 * collection plugin, names it with a kind prefix and number, and fills it with points read from
 * each matching well's observation points and attribute rows. Created groups build up in
 * ObservationGroups across calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Portal.Infrastructure.Interface;

using WH.Common;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.I18n;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
     class ObservationGroupGenerator:  IObservationGroupGenerator
     {
         #region fields

         List<Object> m_sourceData = new List<Object>();
         /// <summary>
         /// This class only appends to this list, so a second call to CreateObservations adds a
         /// second set of groups.
         /// </summary>
         List<IObservationGroup> m_obsGroupList = new List<IObservationGroup>();
         #endregion
         #region public methods

         /// <summary>
         /// Returns each kind once, in first-seen order. For example, sources [well with head only,
         /// well with head and concentration] give [Head, Concentration]. Sources that are not
         /// IWells are skipped, and DD is never produced here.
         /// </summary>
         private List<ObservationType> GetObservationTypesFromSourceData(List<Object> sourceData)
         {
             List<ObservationType> typeList = new List<ObservationType>();
             
             foreach (Object data in sourceData)
             {
                 IWells well = data as IWells;
                 if (null != well)
                 {
                     if (
                         well.HasHeadObservations
                         &&
                         (!typeList.Contains(ObservationType.Head))
                        )
                     {
                         typeList.Add(ObservationType.Head);
                     }
                     if (
                         well.HasConcentrationObservations
                         &&
                         (!typeList.Contains(ObservationType.Concentration))
                        )
                     {
                         typeList.Add(ObservationType.Concentration);
                     }
                     
                 }
             }
             return typeList;
         }
         
         /// <summary>
         /// Counts the collection plugins already registered for each target type, starting each
         /// count at 1, so the number is one more than the existing count. With two Head groups
         /// registered, Head yields "H3", and with none it yields "H1". A type outside the three
         /// cases yields an empty string.
         /// </summary>
         private string GetNameFromType(IPluginManager pluginManager, ObservationType type)
         {
             
             int i = 1;
             int j = 1;
             int k = 1;
             foreach (Object plugin in pluginManager.GetPlugins(PluginType.ObservationCollection))
             {
                 switch ((plugin as IObservationGroup).TargetType)
                 {
                     case ObservationType.Head:
                         i++;
                         break;
                     case ObservationType.DD:
                         j++;
                         break;
                     case ObservationType.Concentration:
                         k++;
                         break;
                     default: break;
                 }
             }
             string name = string.Empty;
             switch (type)
             {
                 case ObservationType.Head:
                     name = "H" + i.ToString();
                     break;
                 case ObservationType.DD:
                     name = "DD" + j.ToString();
                     break;
                 case ObservationType.Concentration:
                     name = "C" + k.ToString();
                     break;
                 default: break;
             }
             return name;
             
         }


         /// <summary>
         /// Every observation point of every well becomes an ObservationPoint with copied
         /// coordinates and exactly one Observation. That observation is built from the point's
         /// attribute row, using the given value and time columns. Each new point is added to
         /// obsPlugin under its own new Id.
         /// </summary>
         private void ExtractObservationsFromWell(
             IObservationFactory factory,
             IObservationPointCollection obsPlugin, 
             IModel wells, 
             string valueCol, 
             string timeCol)
         {
             try
             {
                 for (int i = 0; i < wells.Count; i++)
                 {
                     // The cast requires the "WellObsPoints" element to be a List<IPoint>, and any
                     // other type raises InvalidCastException.
                     List<IPoint> obsPoints = (List<IPoint>)(wells.GetObjectByIndex(i) as IWell).GetElement("WellObsPoints");
                     foreach (IPoint obsPoint in obsPoints)
                     {
                         ObservationPoint obsPt = factory.CreateObservationPoint();
                         // Each point must also implement IXYZPoint, or the cast throws
                         // InvalidCastException.
                         obsPt.X = ((IXYZPoint)obsPoint).X;
                         obsPt.Y = ((IXYZPoint)obsPoint).Y;
                         obsPt.Z = ((IXYZPoint)obsPoint).Z;
                         DataRow rowObs = obsPoint.Attributes();
                         
                         // Unboxing needs exactly a boxed double and DateTime. A DBNull or a float
                         // cell throws InvalidCastException, and a missing column name makes the
                         // DataRow indexer throw ArgumentException.
                         double value = (double)(rowObs[valueCol]);
                         DateTime time = (DateTime)(rowObs[timeCol]);
                         Observation o = factory.CreateObservation(value, time);
                         obsPt.AddObservation(o.Id, o);
                         obsPlugin.AddObservationPoint(obsPt.Id, obsPt);
                     }
                 }
             }
            catch (ArgumentException ex)
            {
                // Both exception types are logged here and then rethrown unchanged, and
                // CreateObservations wraps them.
                Logger.LogException(ex);
                throw;
            }
            catch (InvalidCastException ex)
            {
               Logger.LogException(ex);
               throw;
            }
            
         }
         #endregion

         #region IObservationGroupGenerator Members

         /// <summary>
         /// Throws ArgumentException, each with its own message, for a non-IWells source, for a
         /// source already present by Equals, and for a well with neither head nor concentration
         /// observations.
         /// </summary>
         public void Add(object source)
         {
             IWells well = source as IWells;
             if (null == well)
             {
                 throw new System.ArgumentException(AquaModResourceManager.GetResString("PEST_Observation_NotValidSource"));
             }
             if (
                 (
                 well.HasHeadObservations
                 ||
                 well.HasConcentrationObservations
                 )
                )
             {
                 if (!m_sourceData.Contains(source))
                 {
                     m_sourceData.Add(source);
                 }
                 else 
                 {
                     throw new System.ArgumentException(AquaModResourceManager.GetResString("PEST_Observation_SourceAlreadyAdded"));
                 }
             }
             else
             {
                 throw new System.ArgumentException(AquaModResourceManager.GetResString("PEST_Observation_WellNotHaveHeadObservation"));
             }
         }

 

         /// <summary>
         /// Removes the first matching entry, and an item that is not present is ignored without
         /// error.
         /// </summary>
         public void Remove(object item)
         {
             m_sourceData.Remove(item);
         }

         /// <summary>
         /// Any exception is logged and rethrown as an InternalException of type UnExpectedError,
         /// with the original as the inner exception. Groups appended before the failure stay in
         /// ObservationGroups.
         /// </summary>
         public void CreateObservations()
         {
             try
             {
                 IPluginManager pluginManager = Container.GetService<IPluginManager>();

                 IObservationFactory factory = new ObservationFactory();
                 List<ObservationType> typeList = GetObservationTypesFromSourceData(m_sourceData); ;
                 foreach (ObservationType type in typeList)
                 {
                     // The name is worked out before this kind's plugin is instantiated, so the
                     // count covers only plugins that already exist.
                     String name = GetNameFromType(pluginManager, type);
                     ObservationsDataPlugin obsPlugin = pluginManager.InstantiatePlugin(PluginType.ObservationCollection) as ObservationsDataPlugin;
                     obsPlugin.Caption = name;
                     obsPlugin.TargetType = type;

                     // Every source is scanned again for each kind, so a well with both flags adds
                     // points to both the Head group and the Concentration group.
                     foreach (Object o in m_sourceData)
                     {
                         switch (type)
                         {
                             case ObservationType.Head:
                                {
                                     // These strings are the attribute column names read for head
                                     // values and their dates.
                                     string trimmedValue = "Observed Head".Trim();
                                     string trimmedTime = "Head observation date".Trim();
                                     IWells wells = o as IWells;
                                     if (null != wells)
                                     {
                                         if (wells.HasHeadObservations)
                                         {
                                             ExtractObservationsFromWell(factory, obsPlugin, wells, trimmedValue, trimmedTime);
                                         }
                                     }
                                     break;
                                }
                            case ObservationType.Concentration:
                                {
                                    string trimmedValue = "Concentration".Trim();
                                    string trimmedTime = "Concentration observation date".Trim();
                                    IWells wells = o as IWells;
                                    if (null != wells)
                                    {
                                        if (wells.HasConcentrationObservations)  
                                        {
                                            ExtractObservationsFromWell(factory, obsPlugin, wells, trimmedValue, trimmedTime);
                                        }
                                    }
                                    break;
                                }
                            // DD groups receive no points here, and
                            // GetObservationTypesFromSourceData never lists DD anyway.
                            case ObservationType.DD:
                                {
                                    break;
                                }
                        }
                     }
                    
                     // The group is added even when its wells produced no observation points.
                     m_obsGroupList.Add(obsPlugin);
                 }
             }
             catch (Exception ex)
             {
                 string errorMessage = AquaModResourceManager.GetResString("PEST_Observation_ErrorInCreation");
                 InternalException appEx = new InternalException(InternalException.Errors.UnExpectedError, errorMessage, ex);
                 Logger.LogException(ex);
                 throw appEx;
             }
         }

         /// <summary>
         /// Returns the live list, so changes made through it skip the checks in Add.
         /// </summary>
         public List<object> SourceData
         {
             get { return this.m_sourceData; }
         }

         public List<IObservationGroup> ObservationGroups
         {
             get { return this.m_obsGroupList; }
         }

         public bool CanCreateObservation
         {
             // True as soon as one source has been added, whether or not groups have been created
             // yet.
             get { return m_sourceData.Count > 0; }
         }
         #endregion
     }
}
