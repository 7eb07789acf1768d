/*
 * Names the keys for SDK data: game, channel, device, user, role, server, goods and order details,
 * plus error and ext.
 */
namespace sdk
{
    public enum Key
    {
        /// <summary>
        /// error is first, so it has value 0 and default(Key) is error.
        /// </summary>
        error,
        gameID,
        packageID,
        channelID,
        subChannelID,
        gameChannelID,
        deviceType,
        deviceID,
        bundleID,
        userID,
        userName,
        userToken,
        roleID,
        roleName,
        roleGold,
        roleLevel,
        roleVipLevel,
        roleCreateTime,
        serverID,
        serverName,
        goodsID,
        goodsName,
        orderID,
        orderAmount,
        orderCount,
        partyName,
        productID,
        ext,
        roleGender,
        rolePower
    }
}
