/*
 * Describes one activity entry: its id, title, position, size, URL, client type, description and
 * status, plus a hasShown flag.
 */
namespace Quasaren.Minedex.PPT.Entity
{
    public  class OptActivity
    {
        public string id { get; set; }

        public string title { get; set; }

        public int position { get; set; }
        public int width { get; set; }

        public int height { get; set; }

        public string url { get; set; }

        public string clientType { get; set; }

        public string description { get; set; }

        public int status { get; set; }

        public bool hasShown { get; set; }
        
    }
}
