/*
 * Contract for exposing parameters by index. It gives a count and, per index, the type, format,
 * name, value and descriptions, plus a lookup from name to index. Child reportables are reached
 * through SubComponents.
 */
using System;
using System.Collections.ObjectModel;

namespace NorleriaDefines
{
    public interface IReportable
    {
        int GetReportParamCount();

        Type GetReportParamType(int index);

        int GetReportParamFormat(int index);

        String GetReportParamName(int index);

        int GetReportParamIndex(String name);

        Object GetReportParamValue(int index);

        Type GetSpecialReportParamType(int index);

        String GetReportParamDescription(int index);

        String GetReportParamConfigDescription(int index);

        ReadOnlyCollection<IReportable> SubComponents { get; }
    }
}
