/*
 * A parameter object that carries another class's name and an XML string, along with a name,
 * summary and active flag. Through ICreateAble it can be cloned or created fresh.
 */
using NorleriaDefines;

namespace ParamObj
{
    [NorleriaPlugin]
    public class GenericParamObject : ParamObject, ICreateAble
    {
        private string m_OriginalClass;

        private string m_XML;

        [PersistOnly]
        protected bool m_Active;

        [PersistOnly]
        protected string m_Name;

        [PersistOnly]
        private string m_Summary;

        public GenericParamObject()
            : base()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves OriginalClass null; this one records the name that
        /// Clone and CreateNewObject pass on.
        /// </summary>
        public GenericParamObject(string originalClass)
        {
            m_OriginalClass = originalClass;
        }

        [AccessOnly]
        public string OriginalClass
        {
            get { return m_OriginalClass; }
        }

        [AccessOnly]
        public string XML
        {
            get { return m_XML; }
            set { m_XML = value; }
        }

        [AccessOnly]
        public string Summary
        {
            get { return m_Summary; }
        }

        [AccessOnly]
        public string Name
        {
            get { return m_Name; }
        }

        [AccessOnly]
        public bool Active
        {
            get { return m_Active; }
            set { m_Active = value; }
        }

        #region ICreateAble Members

        /// <summary>
        /// Every field is copied to a new instance; as a member of the same class, this method can
        /// write the private fields that have no setter.
        /// </summary>
        object ICreateAble.Clone()
        {
            GenericParamObject p = new GenericParamObject(m_OriginalClass);
            p.XML = m_XML;
            p.m_Summary = m_Summary;
            p.m_Name = m_Name;
            p.m_Active = m_Active;
            return p;
        }

        object ICreateAble.CreateNewObject()
        {
            // Unlike Clone, only OriginalClass carries over; XML, name, summary and active flag
            // stay at their defaults.
            GenericParamObject p = new GenericParamObject(m_OriginalClass);
            return p;
        }

        #endregion
    }
}
