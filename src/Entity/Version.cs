/*
 * Plain class of settable properties describing a release and its update terms; it holds no logic.
 */
using System;

namespace Quasaren.Minedex.PPT.Entity
{
    class Version
    {
        public string alias { get; set; }
        public string version { get; set; }
        public string url { get; set; }
        public string minVersion { get; set; }
        public bool isRequired { get; set; }
        public string description { get; set; }
        public long delayDate { get; set; }
    }
}
