/*
 * Describes the client machine and software as strings: IE and system versions, client type and
 * version, CPU, disk size, RAM, graphics adapter and add-in version.
 */
namespace Quasaren.Minedex.PPT.Entity
{
    internal class UserDeviceInfo
    {
        public string ieVersion { get; set; }

        public string systemVersion { get; set; }

        public string clientType { get; set; }

        public string clientVersion { get; set; }

        public string cpu { get; set; }

        public string diskSize { get; set; }

        public string ram { get; set; }

        public string vga { get; set; }

        public string addinpptVersion { get; set; }
    }
}
