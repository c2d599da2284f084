/*
 * Wizard state for the step that collects the raw point source and the target pilot point object,
 * which is either a new one given by name or an existing one. Start fills in missing settings with
 * defaults. ValidateData checks the entered names and, when any are missing, shows every problem
 * in one error message and returns false. Finish only delegates to the base class.
 */
using System;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Workflow;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Interaction logic for PPGetPointDataState.cs
    /// </summary>	
    public class PPGetPointDataState : WizardState
    {
        public PPGetPointDataState(object control)
            : base(control)
        {
        }

        //
        // default constructor
        //
        public PPGetPointDataState()
        { 
        }

        public override void Start(bool goNext, ref LightWeightSettings settings)
        {
            InitializeSettings(ref settings);

            base.Start(goNext, ref settings);
        }

        public override void Finish(bool goNext, ref LightWeightSettings settings)
        {
            base.Finish(goNext, ref settings);
        }

        public override bool ValidateData(LightWeightSettings settings)
        {
            string messages = string.Empty;

            LightWeightSettings actualSettings;
            // When a control is attached, its own Settings are checked rather than the settings
            // passed in.
            if (this.m_control != null)
            {
                actualSettings = ((Velroren.Welnenex.AquaMod.Workflow.WizardStateControl)(m_control)).Settings;
            }
            else
            {
                actualSettings = settings;
            }

            // Only an exactly empty raw point name fails here, while the pilot point names below
            // are trimmed before the check.
            if ((string)actualSettings[PpGenerationWizardSettingsStrings.RawPointName] == string.Empty)
            {
                messages = AquaModResourceManager.GetResString("PestError_EmptyPointName");
            }
            // CreateNew decides which name is required: only the new name when it is true, only
            // the existing name when it is false.
            if ((bool)actualSettings[PpGenerationWizardSettingsStrings.CreateNew])
            {
                if (((string)actualSettings[PpGenerationWizardSettingsStrings.NewName]).Trim() == string.Empty)
                {
                    // Each further problem is appended after a newline, so all of them appear
                    // together in one error dialog.
                    messages += "\n" + AquaModResourceManager.GetResString("PestError_PPName");
                }
            }
            else
            {
                if (((string)actualSettings[PpGenerationWizardSettingsStrings.ExistingPPName]).Trim() == string.Empty)
                {
                    messages += "\n" + AquaModResourceManager.GetResString("PestError_EmptyPP");
                }
            }

            // Any collected message blocks the step; with no messages validation passes.
            if (messages != string.Empty)
            {
                Business.Utils.Util.ShowErrorMsg(messages);
                return false;
            }
            return true;
        }

        private void InitializeSettings(ref LightWeightSettings settings)
        {
            // Only missing keys get defaults: empty ids and names, CreateNew on, and new random
            // ids for the bag and ranges entries unless these are already set.
            if (settings[PpGenerationWizardSettingsStrings.RawPointId] == null)
            {
                settings[PpGenerationWizardSettingsStrings.RawPointId] = Guid.Empty;
            }
            if (settings[PpGenerationWizardSettingsStrings.RawPointName] == null)
            {
                settings[PpGenerationWizardSettingsStrings.RawPointName] = string.Empty;
            }
            if (settings[PpGenerationWizardSettingsStrings.CreateNew] == null)
            {
                settings[PpGenerationWizardSettingsStrings.CreateNew] = true;
            }
            if (settings[PpGenerationWizardSettingsStrings.NewName] == null)
            {
                settings[PpGenerationWizardSettingsStrings.NewName] = string.Empty;
            }
            if (settings[PpGenerationWizardSettingsStrings.ExistingPPId] == null)
            {
                settings[PpGenerationWizardSettingsStrings.ExistingPPId] = Guid.Empty;
            }
            if (settings[PpGenerationWizardSettingsStrings.ExistingPPName] == null)
            {
                settings[PpGenerationWizardSettingsStrings.ExistingPPName] = string.Empty;
            }
            if (settings[PpGenerationWizardSettingsStrings.bagId] == null)
            {
                settings[PpGenerationWizardSettingsStrings.bagId] = Guid.NewGuid();
            }
            if (settings[PpGenerationWizardSettingsStrings.rangesId] == null)
            {
                settings[PpGenerationWizardSettingsStrings.rangesId] = Guid.NewGuid();
            }
        }

    }
}
