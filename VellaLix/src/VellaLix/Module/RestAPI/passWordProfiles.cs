namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 修改密码协议对象
    /// </summary>
    public class PasswordProfile
    {
        /// <summary>
        /// 账户
        /// </summary>
        public string account;

        /// <summary>
        /// sn码
        /// </summary>
        public string deviceSn;

        /// <summary>
        /// 验证码
        /// </summary>
        public string verificationCode;

        /// <summary>
        /// 旧密码
        /// </summary>
        public string password;

        /// <summary>
        /// 新密码
        /// </summary>
        public string newPassword;
    }

    /// <summary>
    /// 修改密码时获取验证码
    /// </summary>
    public class VerificationCodeProfile
    {
        /// <summary>
        /// phone
        /// </summary>
        public string phone;

        /// <summary>
        /// sn码
        /// </summary>
        public string deviceSn;
    }
}
