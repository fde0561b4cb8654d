/*
 * Plain data holder for one component, which ComponentInsertManager fills from a JSON string
 * before starting a download. It holds identity, title, media type, price, cover and preview
 * images, school and owner ids, tags, files per platform, and sizes. Every property only stores
 * and returns a value, and nothing here checks or formats them.
 */
namespace Quasaren.Minedex.PPT.Entity
{
    public class Component
    {
        public string id { get; set; }
        public string bizId { get; set; }
        public string title { get; set; }
        public string abbreviation { get; set; }
        public string dataset { get; set; }
        public string datasetId { get; set; }
        public string mediaType { get; set; }
        public string mediaSubType { get; set; }
        public int price { get; set; }
        public string coverImg { get; set; }

        /// <summary>
        /// A second name for coverImg, with no storage of its own, so setting either one changes
        /// what both return.
        /// </summary>
        public string coverImage
        {
            get { return this.coverImg; }
            set { this.coverImg = value; }
        }
        public string previewVideo { get; set; }
        public string previewImage { get; set; }
        public string schoolName { get; set; }
        public string schoolId { get; set; }
        /// <summary>
        /// When this is null or empty, ComponentInsertManager copies webFile into it before the
        /// download starts.
        /// </summary>
        public string file { get; set; }
        public string macFile { get; set; }
        public string winFile { get; set; }
        public string mobileFile { get; set; }
        public string tag { get; set; }
        public string keywords { get; set; }
        public string introduction { get; set; }
        public string webFile { get; set; }
        public int size { get; set; }
        public int webFileSize { get; set; }
        public string userId { get; set; }
    }

}
