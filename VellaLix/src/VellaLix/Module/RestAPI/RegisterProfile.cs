/*
 * Shapes the signup request. User details sit in a nested RegisterUserProfile, and the password,
 * login identifier, verification code and email are flat strings that default to empty. The user
 * object itself stays null until it is assigned.
 */
namespace VellaLix.Module.RestAPI
{
    public class RegisterUserProfile
    {
        public bool debug = false;
        public string cellPhone = string.Empty;
        public string displayName = string.Empty;
        public int id = 0;
    }

    /**
     * 注册api(/signup)所需参数的profile.  
     * 1.用户信息字段需要封装成user对象
     * 2.登录方式没有list, 不能乱填. 
     */
    public class RegisterProfile
    {
        public RegisterUserProfile user;
        //密码
        public string password = string.Empty;
        //可能为空
        public string loginIdentifier = string.Empty;
        //验证码
        public string verificationCode = string.Empty;
        //邮箱，非新账户用于审核
        public string email = string.Empty;
    }
}
