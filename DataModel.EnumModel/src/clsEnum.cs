/*
 * Nested enums giving fixed integer codes to sex, registration session, card status, card type and
 * payment method, several with DescriptionAttribute text for display.
 */
using System.ComponentModel;

namespace DataModel.EnumModel
{
    public class clsEnum
    {
        /// <summary>
        /// 性别
        /// </summary>
        public enum PersonSexID
        {
            /// <summary>
            /// No member is 0, so an unassigned field of this type (default 0) matches none of
            /// these names.
            /// </summary>
            男 = 1,
            女 = 2,
            未知 = 9
        }
        /// <summary>
        /// 号别
        /// </summary>
        public enum RegistrationType
        {
            /// <summary>
            /// Values are implicit and count from 0, so 空 is 0 and 停诊 is 5; reordering or inserting
            /// members changes stored codes.
            /// </summary>
            空,
            昼夜,
            上午,
            白天,
            下午,
            停诊,
        }
        /// <summary>
        /// 就诊卡状态,卡片可用或者不可用
        /// </summary>
        public enum CardStatus
        {
            /// <summary>
            /// 可用 is 0, so it is the default of an unassigned CardStatus.
            /// </summary>
            [Description("卡片可用")]
            可用 = 0,
            [Description("卡片不可用，包含未注册，挂失，销毁等")]
            不可用 = 1,
          
            

        }
        /// <summary>
        /// 卡类型
        /// </summary>
        public enum CardTypeID
        {
            /// <summary>
            /// Codes are explicit with a gap after 8: casting 22 gives 人脸识别, while 9 to 21 give
            /// unnamed values.
            /// </summary>
            [Description("门诊卡")]
            门诊卡 = 1,
            [Description("身份证")]
            身份证 = 2,
            [Description("社保卡")]
            社保卡 = 3,
            [Description("银行卡")]
            银行卡 = 4,
            [Description("病人ID")]
            病人ID = 5,
            [Description("居民健康卡")]
            居民健康卡 = 6,
            [Description("积分卡")]
            积分卡 = 7,
            [Description("条码")]
            条码 = 8,
            [Description("人脸识别")]
            人脸识别 = 22,
            [Description("指纹识别")]
            指纹识别 = 23,
        }
        /// <summary>
        /// 支付方式
        /// </summary>
        public enum PayTypeID
        {
            /// <summary>
            /// A member's Description text can differ from its name; 银行卡 carries 银联卡.
            /// </summary>
            [Description("现金")]
            现金 = 0,
            [Description("银联卡")]
            银行卡 = 1,
            [Description("现金")]
            预交金账户金 = 2,
            [Description("现金")]
            消费卡 = 3,
            [Description("现金")]
            三方 = 4,
            [Description("现金")]
            医保 = 5,
            [Description("支付宝")]
            支付宝 = 6,
            [Description("微信支付")]
            微信 = 7,
        }

    }
}
