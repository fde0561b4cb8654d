/*
 * Holds temporary storage credentials: a key id, a key secret, the expiry as text, and a security
 * token.
 */
namespace Quasaren.Minedex.PPT.Entity
{
    public class OSSToken
    {
        public string AccessKeyId { get; set; }

        public string AccessKeySecret { get; set; }

        public string Expiration { get; set; }

        public string SecurityToken { get; set; }
    }
}
