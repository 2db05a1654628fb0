/*
 * Holds child ParamObject values keyed by string, in a dictionary marked with ParamAttribute.
 */
using System.Collections.Generic;
using NorleriaDefines;

namespace ParamObj
{
    public class DictWithStringKey : ParamObject
    {
        [ParamAttribute]
        public Dictionary<string, ParamObject> Dict = new Dictionary<string,ParamObject>();

        public DictWithStringKey() : base() { }

    }
}
