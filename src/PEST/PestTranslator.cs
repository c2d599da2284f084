/*
 * Sets the PEST package's output file names and header on top of TranslatorBase; DoTranslate is
 * empty, so translating writes no content here.
 */
using System;
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Business.Translation.MODFLOW;
using Velroren.Welnenex.AquaMod.Backbone;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    public class PestTranslator : TranslatorBase
    {
        string m_instructionFileName;
        string m_controlFileName;

        public PestTranslator(LightWeightSettings settings, Dictionary<Guid, object> translationBag)
            : base(settings, translationBag)
        {
            // The base constructor runs before these lines; e.g. a base name of "model" gives
            // model.PSTI, model.PSTC and model.PST.
            m_instructionFileName = m_fileNameBase + ".PSTI";
            m_controlFileName = m_fileNameBase + ".PSTC";
            m_fileName = m_fileNameBase + ".PST";
            m_header = "#Parameter Estimation and Uncertainty Analysis (PEST) Package";
        }

        protected override void DoTranslate()
        {
        }
    }
}
