// Stand-in for the host application: the base of the model translators, which write a model's
// input file: the header as its first line, then what the translator adds.
using System;
using System.Collections.Generic;
using System.IO;
using Velroren.Welnenex.AquaMod.Backbone;

namespace Velroren.Welnenex.AquaMod.Business.Translation.MODFLOW
{
    public abstract class TranslatorBase
    {
        /// <summary>
        /// The settings key of the path, without extension, of the files a translator writes.
        /// </summary>
        public const string FileNameBaseKey = "FileNameBase";

        protected string m_fileNameBase;
        protected string m_fileName;
        protected string m_header;
        protected LightWeightSettings m_settings;
        protected Dictionary<Guid, object> m_translationBag;

        protected TranslatorBase(LightWeightSettings settings, Dictionary<Guid, object> translationBag)
        {
            m_settings = settings;
            m_translationBag = translationBag;
            m_fileNameBase = (string)settings[FileNameBaseKey];
        }

        public string FileName
        {
            get { return m_fileName; }
        }

        public void Translate()
        {
            using (StreamWriter writer = new StreamWriter(m_fileName))
            {
                writer.WriteLine(m_header);
            }
            DoTranslate();
        }

        protected abstract void DoTranslate();
    }
}
