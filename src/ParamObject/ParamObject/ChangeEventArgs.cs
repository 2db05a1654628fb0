using System;

namespace ParamObj
{
    public class ChangeEventArgs : EventArgs
    {
        private Object m_ChangeInfo;
        private bool m_AllowChange = true;
        private Object m_ChildChangeEvent;
        private Object m_SendingObject;

        public ChangeEventArgs(Object changeInfo)
        {
            m_ChangeInfo = changeInfo;
        }

        // the name of the param being changed, as ParamObject.ChangeInfo holds it
        public Object ChangeInfo
        {
            get { return m_ChangeInfo; }
        }

        // a BeforeParamObjChange handler sets this false to refuse the change
        public bool AllowChange
        {
            get { return m_AllowChange; }
            set { m_AllowChange = value; }
        }

        public Object ChildChangeEvent
        {
            get { return m_ChildChangeEvent; }
            set { m_ChildChangeEvent = value; }
        }

        public Object SendingObject
        {
            get { return m_SendingObject; }
            set { m_SendingObject = value; }
        }
    }
}
