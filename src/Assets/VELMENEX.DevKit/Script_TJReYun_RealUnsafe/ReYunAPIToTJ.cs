/*
 * Static wrappers that forward install, startup, register, login, payment, economy, quest, custom
 * and heartbeat events to TJReYunAPI. Each public method takes a Data holding the app id, channel
 * id, user id and log flag. A null Data is swapped for the fallback that GetData builds. Before
 * forwarding, each method copies data.log into the static TJReYunAPI.log. Each call sends
 * SystemInfo.deviceUniqueIdentifier as the device argument, whatever the Data holds. Call order is
 * left to callers, and nothing here records which events have already been sent.
 */
using VELMENEX.ReYun;
using UnityEngine;

namespace VELMENEX.DevKit
{
    /// <summary>
    /// Holds no state of its own; every member is static apart from the nested Data type.
    /// </summary>
    public class ReYun
    {
        /// <summary>
        /// Builds the Data used when a caller passes null: who is the device's unique identifier,
        /// and log keeps its default of false.
        /// </summary>
        private static Data GetData()
        {
            return new Data()
            {
                appid = string.Empty,
                channelid = string.Empty,
                who = SystemInfo.deviceUniqueIdentifier
            };
        }

        /// <summary>
        /// 设备安装激活
        /// </summary>
        public static void Install(Data data)
        {
            // The null argument is replaced only in the local parameter, so the caller's variable
            // is untouched and a fresh fallback is built on every such call.
            if (null == data)
                data = GetData();

            // TJReYunAPI.log is static, so the flag from the latest call, whichever method made
            // it, stays in force until the next call sets it again.
            TJReYunAPI.log = data.log;
            // Install and Startup send no user argument; data.who is read only by Register and the
            // methods after it.
            TJReYunAPI.Install(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid);
        }
        /// <summary>
        /// 用户启动
        /// </summary>
        public static void Startup(Data data)
        {
            if (null == data)
                data = GetData();

            TJReYunAPI.log = data.log;
            TJReYunAPI.Startup(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid);
        }
        /// <summary>
        /// 用户注册
        /// </summary>
        /// <param name="data">设置为null时，从enviroment自动填充数据</param>
        public static void Register(Data data)
        {
            if (null == data)
                data = GetData();

            TJReYunAPI.log = data.log;
            // Unlike Install, the user id goes along as the fourth argument; with the fallback
            // Data it equals the device identifier, so both arguments carry the same value.
            TJReYunAPI.Register(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid, data.who);
        }
        /// <summary>
        /// 账号登录
        /// </summary>
        /// <param name="data">设置为null时，从enviroment自动填充数据</param>
        public static void Loggedin(Data data)
        {
            if (null == data)
                data = GetData();

            TJReYunAPI.log = data.log;
            TJReYunAPI.Loggedin(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid, data.who);
        }

        /// <summary>
        /// 虚拟币和真实货币交易事件
        /// </summary>
        /// <param name="data">设置为null时，从enviroment自动填充数据</param>
        ///<param name="currencyAmount">现金币种付费定价金额</param>
        ///<param name="currencytype">支付币种类型</param>
        ///<param name="iapamount">真实货币价格</param>
        ///<param name="iapname">真实货币用于购买虚拟币的商品名称</param>
        ///<param name="paymenttype">支付方式</param>
        ///<param name="transactionid">交易号</param>
        ///<param name="virtualcoinamount">游戏内虚拟货币的数额</param>
        public static void Payment(Data data, string currencyAmount, string currencytype, string iapamount, string iapname, string paymenttype, string transactionid, string virtualcoinamount)
        {
            if (null == data)
                data = GetData();

            TJReYunAPI.log = data.log;
            // All payment figures are passed through as strings with no parsing or checking, so
            // their format is whatever the caller supplies.
            TJReYunAPI.Payment(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid, data.who, currencyAmount, currencytype, iapamount, iapname, paymenttype, transactionid, virtualcoinamount);
        }
        /// <summary>
        /// 虚拟币产出消耗码
        /// </summary>
        /// <param name="data">设置为null时，从enviroment自动填充数据</param>
        /// <param name="itemamount">购买道具的数量</param>
        /// <param name="itemname">道具名称</param>
        /// <param name="itemtotalprice">购买道具的消耗虚拟币的总金额</param>
        public static void Economy(Data data, string itemamount, string itemname, string itemtotalprice)
        {
            if (null == data)
                data = GetData();

            TJReYunAPI.log = data.log;
            TJReYunAPI.Economy(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid, data.who, itemamount, itemname, itemtotalprice);
        }
        /// <summary>
        /// 任务事件
        /// </summary>
        /// <param name="data">设置为null时，从enviroment自动填充数据</param>
        /// <param name="questid">任务编号</param>
        /// <param name="queststatus">任务状态</param>
        /// <param name="questtype">任务类型</param>
        public static void Quest(Data data, string questid, string queststatus, string questtype)
        {
            if (null == data)
                data = GetData();

            TJReYunAPI.log = data.log;
            TJReYunAPI.Quest(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid, data.who, questid, queststatus, questtype);
        }
        /// <summary>
        /// 自定义事件
        /// </summary>
        /// <param name="data">设置为null时，从enviroment自动填充数据</param>
        /// <param name="what">自定义key</param>
        public static void Event(Data data, string what)
        {
            if (null == data)
                data = GetData();

            TJReYunAPI.log = data.log;
            // The custom key is forwarded unchanged after the shared app, device, channel and user
            // arguments.
            TJReYunAPI.Event(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid, data.who, what);
        }

        /// <summary>
        /// 心跳事件
        /// </summary>
        /// <param name="data">设置为null时，从enviroment自动填充数据</param>
        public static void Heartbeat(Data data)
        {
            if (null == data)
                data = GetData();

            TJReYunAPI.log = data.log;
            // Carries no event-specific arguments, only the shared identifiers.
            TJReYunAPI.Heartbeat(data.appid, SystemInfo.deviceUniqueIdentifier, data.channelid, data.who);
        }

        /// <summary>
        /// reyun appid channelid
        /// </summary>
        public class Data
        {
            /// <summary>
            /// Forwarded as the first argument of every TJReYunAPI call.
            /// </summary>
            public string appid;
            public string channelid;
            /// <summary>
            /// The user id; only Register and the methods after it forward it.
            /// </summary>
            public string who;
            /// <summary>
            /// Copied into the static TJReYunAPI.log before each forwarded call.
            /// </summary>
            public bool log;
        }
    }
}
