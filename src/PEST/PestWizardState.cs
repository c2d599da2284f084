namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    using Velroren.Welnenex.AquaMod.Backbone;
    using Velroren.Welnenex.AquaMod.Interface;
    using Velroren.Welnenex.AquaMod.Business.PEST.Gui;
    using Velroren.Welnenex.AquaMod.Workflow;

    /// <summary>
    /// Wizard state that checks the data of its hosted control before the wizard moves on.
    /// </summary>
    public class PestWizardState : WizardState
    {
        public PestWizardState(object control)
            : base(control)
        {
        }

        public override void Start(bool goNext, ref LightWeightSettings settings)
        {
            base.Start(goNext, ref settings);
        }

        public override void Finish(bool goNext, ref LightWeightSettings settings)
        {
            base.Finish(goNext, ref settings);
        }

        /// <summary>
        /// Returns true for a PestReviewControl, and for a PestDataControl with a parameter marked
        /// for PEST and a PEST observation group; false otherwise, also for a null control.
        /// </summary>
        public override bool ValidateData(LightWeightSettings settings)
        {
            WizardStateControl control = m_control as WizardStateControl;
            if (control is PestDataControl)
            {
                PestDataControl pestDataControl = control as PestDataControl;
                IModel parameters = pestDataControl.PestParameters;
                IModel pestObservations = pestDataControl.Observations;

                // These loops stop at the first flagged entry; a non-matching element type throws
                // on the cast.
                bool parameterForPest = false;
                for (int i = 0; i < parameters.Count; i++)
                {
                    if (((PestParameterPlugin)parameters.GetObjectByIndex(i)).IsForPEST)
                    {
                        parameterForPest = true;
                        break;
                    }
                }

                bool pestGroup = false;
                for (int i = 0; i < pestObservations.Count; i++)
                {
                    if (((ObservationsDataPlugin)pestObservations.GetObjectByIndex(i)).IsPESTGroup)
                    {
                        pestGroup = true;
                        break;
                    }
                }
                return parameterForPest && pestGroup;
            }
            else if (control is PestReviewControl)
            {
                return true;
            }

            return false;
        }
    }
}
