/*
 * Response wrapper with a message, a permission flag and one payload. Credential, Version and
 * UserInfo all read and write the same data field, so setting any one of them changes what the
 * other two return.
 */
namespace Quasaren.Minedex.PPT.Entity
{
    internal class ResponseMessage<T>
    {
        private string msg;

        private T data;

        public string Msg
        {
            get { return msg; }
            set { msg = value; }
        }

        public T Credential
        {
            get { return data; }
            set { data = value; }
        }

        public T Version
        {
            get { return data; }
            set { data = value; }
        }

        public bool HasPerm { get; set; }

        public T UserInfo
        {
            get { return data; }
            set { data = value; }
        }
    }
}
