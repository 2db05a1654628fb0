using System;

namespace NorleriaDefines
{
    // a member that is listed, read, set and saved as a param
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ParamAttribute : Attribute
    {
    }

    // a member that is saved and loaded but not listed as a param
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PersistOnlyAttribute : Attribute
    {
    }

    // a member that is listed as a param but never saved
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class AccessOnlyAttribute : Attribute
    {
    }

    // a member that is listed by the IReportable members
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ReportAttribute : Attribute
    {
    }

    // a class that a plug-in host may create
    [AttributeUsage(AttributeTargets.Class)]
    public class NorleriaPluginAttribute : Attribute
    {
    }
}
