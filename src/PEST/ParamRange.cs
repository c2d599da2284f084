/*
 * Holds the bounds for one PEST parameter: a parameter type string, a range method, and a minimum
 * and maximum. The constructor sets all four, and matching properties let callers change them
 * later. The class is serializable and implements IPestParamRange. The range wizard state in this
 * document reads each range back and passes its four values to the pilot point plugin's
 * AddParameter.
 */
using System;

using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Helper class for specifying ranges
    /// </summary>
    [Serializable]
    public class ParamRange : IPestParamRange
    {
        #region Private Members

        /// <summary>
        /// The four fields are the whole state of the object; each property reads or writes exactly
        /// one of them.
        /// </summary>
        private string m_paramType;
        private PestRangeMethod m_rangeMethod;
        /// <summary>
        /// Nothing keeps m_min at or below m_max. The constructor and the setters store whatever
        /// they are given.
        /// </summary>
        private double m_min;
        private double m_max;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="paramType">Paramater type</param>
        /// <param name="method">Pilot points definition range method</param>
        /// <param name="min">Min value</param>
        /// <param name="max">Max value</param>
        public ParamRange(string paramType, PestRangeMethod method, double min, double max)
        {
            // Values are stored exactly as passed, including a null parameter type.
            m_paramType = paramType;
            m_rangeMethod = method;
            m_min = min;
            m_max = max;
        }
        #endregion

        #region IPestParamRange Methods

        /// <summary>
        /// ParamType
        /// </summary>
        public string ParamType
        {
            get
            {
                return m_paramType;
            }
            set
            {
                m_paramType = value;
            }
        }

        /// <summary>
        /// RangeMethod
        /// </summary>
        public PestRangeMethod RangeMethod
        {
            get
            {
                return m_rangeMethod;
            }
            set
            {
                m_rangeMethod = value;
            }
        }

        /// <summary>
        /// Min
        /// </summary>
        public double Min
        {
            get
            {
                return m_min;
            }
            set
            {
                m_min = value;
            }
        }

        /// <summary>
        /// Max
        /// </summary>
        public double Max
        {
            get
            {
                return m_max;
            }
            set
            {
                m_max = value;
            }
        }
        #endregion
    }
}
