/*
 * Holds one measured value with its timestamp and an optional species label, plus a Guid identity,
 * caption and description. Every constructor gives the observation a fresh Guid and sets both
 * caption and description to "Observation". Only the three-argument constructor sets the species,
 * so the other two leave it null. During deserialization a callback puts in "Head" as the species,
 * and a species stored in the stream replaces it.
 */
using System;

using Velroren.Welnenex.AquaMod.Interface;
using System.Runtime.Serialization;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    [Serializable]
    public class Observation:IObservation, IIdentifiable
    {

        #region fields

        /// <summary>
        /// Each constructor fills this with a new Guid, and the public Id setter can replace it
        /// afterwards.
        /// </summary>
        private Guid m_id;
        private String m_caption;
        private String m_description;

        
        /// <summary>
        /// Stays 0 when the parameterless constructor is used.
        /// </summary>
        private double m_value;
        /// <summary>
        /// Stays default(DateTime), that is DateTime.MinValue, when the parameterless constructor
        /// is used.
        /// </summary>
        private DateTime m_dateTime;

        /// <summary>
        /// OptionalField lets serialization accept a stream that has no value for this field
        /// instead of failing.
        /// </summary>
        [OptionalField]
        private string m_species;
        #endregion

        #region constructor

        /// <summary>
        /// Constructs a default observation.
        /// </summary>
        public Observation()
        {
          
            m_id = Guid.NewGuid();
            m_caption = "Observation";
            m_description = "Observation";
            
        }

        /// <summary>
        /// Constructs an observation with float value and time.
        /// </summary>
        /// <param name="value">The observation value.</param>
        /// <param name="dateTime">The observation time.</param>
        public Observation(double value, DateTime dateTime)
        {
            m_id = Guid.NewGuid();
            m_caption = "Observation";
            m_description = "Observation";
            
            m_value = value;
            m_dateTime = dateTime;
        }
       
        /// <summary>
        /// Constructs an observation with float value and time.
        /// </summary>
        /// <param name="value">The observation value.</param>
        /// <param name="dateTime">The observation time.</param>
        public Observation(double value, DateTime dateTime, string species)
        {
            m_id = Guid.NewGuid();
            m_caption = "Observation";
            m_description = "Observation";

            m_value = value;
            m_dateTime = dateTime;
            // Stored as given, so a null or empty species is kept until the object is deserialized
            // again.
            m_species = species;
        }

        #endregion

        #region public properties

        /// <summary>
        /// The observation value.
        /// </summary>
        public double Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// The observation species.
        /// </summary>
        public string Species
        {
            get { return m_species; }
            set { m_species = value; }
        }

        /// <summary>
        /// The observation time.
        /// </summary>
        public DateTime Time
        {
            get { return m_dateTime; }
            set { m_dateTime = value; }
        }
        public Guid Id
        {
            get { return m_id; }
            set { m_id = value; }
        }
        public String Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }
        public String Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
        #endregion

        #region serialisation

        /// <summary>
        /// OnDeserializing runs before the stream's values are assigned, so m_species is still null
        /// here and gets "Head". If the stream holds a species, that value overwrites "Head"
        /// afterwards, so "Head" remains only when the stream lacks the field.
        /// </summary>
        [OnDeserializing]
        void SetSpeciesDefault(StreamingContext sc)
        {
            if (
                string.IsNullOrEmpty(m_species)
            )
            {
                m_species = "Head";
            }
        }

        #endregion
    }
}
