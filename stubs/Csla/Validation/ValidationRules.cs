// Stand-in for CSLA .NET: the validation rules of a business object and the rules they
// found broken when last checked.
using System;
using System.Collections.Generic;

namespace Csla.Validation
{
    /// <summary>
    /// A rule: returns false when broken, and may then set e.Description.
    /// </summary>
    public delegate bool RuleHandler(object target, RuleArgs e);

    public class RuleArgs
    {
        private string m_propertyName;
        private string m_description;

        public RuleArgs(string propertyName)
        {
            m_propertyName = propertyName;
        }

        public string PropertyName
        {
            get { return m_propertyName; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
    }

    public class ValidationRules
    {
        #region Fields

        private object m_target;
        private List<KeyValuePair<RuleHandler, string>> m_rules = new List<KeyValuePair<RuleHandler, string>>();
        private List<string> m_brokenRules = new List<string>();

        #endregion

        internal ValidationRules(object target)
        {
            m_target = target;
        }

        public void AddRule(RuleHandler handler, string propertyName)
        {
            m_rules.Add(new KeyValuePair<RuleHandler, string>(handler, propertyName));
        }

        /// <summary>
        /// Runs every rule against the object and keeps the broken ones.
        /// </summary>
        public void CheckRules()
        {
            m_brokenRules.Clear();
            foreach (KeyValuePair<RuleHandler, string> rule in m_rules)
            {
                RuleArgs args = new RuleArgs(rule.Value);
                if (!rule.Key(m_target, args))
                {
                    m_brokenRules.Add(args.Description ?? (rule.Value + " is not valid"));
                }
            }
        }

        internal bool IsValid
        {
            get { return m_brokenRules.Count == 0; }
        }

        internal string BrokenRulesText
        {
            get { return string.Join("; ", m_brokenRules.ToArray()); }
        }
    }
}
