/*
 * Holds a user's profile as plain string properties, including age and sex, along with a token and
 * a password. Nothing here checks or formats them.
 */
namespace Quasaren.Minedex.PPT.Entity
{
    public class User
    {
        public string UserId { get; set; }

        public string NickName { get; set; }

        public string Phone { get; set; }

        public string SchoolId { get; set; }

        /// <summary>
        /// 学校名
        /// </summary>
        public string SchoolName { get; set; }

        public string BureauName { get; set; }

        public string Address { get; set; }

        public string HeadImg { get; set; }

        public string BureauId { get; set; }

        public string Sex { get; set; }

        public string Type { get; set; }

        public string Token { get; set; }

        public string PartnerId { get; set; }

        public string Age { get; set; }

        public string Password { get; set; }
    }
}
