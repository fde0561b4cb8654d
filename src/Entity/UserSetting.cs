namespace Quasaren.Minedex.PPT.Entity
{
    /// <summary>
    /// Holds the user's preference flags; both default to false when not set.
    /// </summary>
    public class UserSetting
    {
        /// <summary>
        /// 默认选中的tab
        /// </summary>
        public bool minedexTabSelected { get; set; }

        /// <summary>
        /// 本地变量 是否在使用中提供智能推荐
        /// </summary>
        public bool suggestion { get; set; }

    }
}
