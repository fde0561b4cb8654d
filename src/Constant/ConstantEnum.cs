/*
 * Nests an enum naming the two client hosts, wps and office.
 */
using log4net;

namespace Quasaren.Minedex.PPT.Constant
{
    static class ConstantEnum
    {
        public enum ClientType
        {
            wps,
            office
        }
    }
}
