// Stand-in for the game's servers: the main server's store opcodes (reference/protocol.md 4, 5):
// choose and buy skins, buy items. Prices and currencies come from SkinConfig and InstrumentConfig;
// a failure shows its ErrorConfig text through PLAYER_ERROR.
using Game;

namespace Servers
{
    public sealed partial class MainServer
    {
        // ErrorConfig ids.
        public const int ERR_NO_DIAMONDS = 101;
        public const int ERR_NO_COINS = 102;
        public const int ERR_NO_ITEM = 103;
        public const int ERR_SKIN_OWNED = 106;
        public const int ERR_NO_SKIN = 107;

        /// <summary>A free skin, or a bought one that is permanent or not yet expired.</summary>
        private static bool OwnsSkin(PlayerData p, SkinConfig conf)
        {
            long expire;
            return conf.Price <= 0 || (p.Skins.TryGetValue(conf.Id, out expire) && (expire == 0 || expire > State.Now));
        }

        /// <summary>
        /// Takes the price in diamonds (money type 1) or coins (else) and sends the new balance;
        /// false, with the error sent, when the player has too little.
        /// </summary>
        private bool Pay(Conn c, bool diamonds, int price)
        {
            PlayerData p = c.Player;
            if ((diamonds ? p.Money : p.Coin) < price)
            {
                c.Send(ClientCmdsCodes.PLAYER_ERROR, diamonds ? ERR_NO_DIAMONDS : ERR_NO_COINS);
                return false;
            }
            if (diamonds)
                c.Send(ClientCmdsCodes.UPDATE_MONEY, p.Money -= price);
            else
                c.Send(ClientCmdsCodes.UPDATE_COIN, p.Coin -= price);
            return true;
        }

        /// <summary>11111 SETSKIN: i32 skinId → UPDATE_SKIN(i32), for a skin the player owns.</summary>
        [Op(11111)]
        private void SetSkin(Conn c, Msg m)
        {
            SkinConfig conf;
            if (c.Player == null || !SkinConfig.Dic.TryGetValue(m.Int(), out conf) || !OwnsSkin(c.Player, conf))
                return;
            c.Player.SkinId = conf.Id;
            c.Send(ClientCmdsCodes.UPDATE_SKIN, conf.Id);
        }

        /// <summary>
        /// 11109 BUYSKIN: i32 skinId → the price paid, BUY_SKIN_RESULT(i16 0, i32 skinId, i64
        /// expire time: now + ValidTime hours, or 0 for a permanent skin).
        /// </summary>
        [Op(11109)]
        private void BuySkin(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            SkinConfig conf;
            if (p == null)
                return;
            if (!SkinConfig.Dic.TryGetValue(m.Int(), out conf) || !conf.Visible)
                c.Send(ClientCmdsCodes.PLAYER_ERROR, ERR_NO_SKIN);
            else if (OwnsSkin(p, conf) && conf.ValidTime <= 0)
                c.Send(ClientCmdsCodes.PLAYER_ERROR, ERR_SKIN_OWNED);
            else if (Pay(c, conf.MoneyType == 1, conf.Price))
            {
                long expire = conf.ValidTime > 0 ? State.Now + conf.ValidTime * 3600L : 0;
                p.Skins[conf.Id] = expire;
                c.Send(ClientCmdsCodes.BUY_SKIN_RESULT, (short)0, conf.Id, expire);
            }
        }

        /// <summary>
        /// 11030 BUY_INSTRUMENTS: i32 id, i32 count → the price paid (Ins_buy_type 0 diamonds, 1
        /// coins), BUY_INSTRUMENT_RESULT(i32 code, StringKVWrap id → count now owned).
        /// </summary>
        [Op(11030)]
        private void BuyInstruments(Conn c, Msg m)
        {
            PlayerData p = c.Player;
            if (p == null)
                return;
            int id = m.Int();
            int count = m.Int();
            int owned;
            p.Instruments.TryGetValue(id, out owned);
            InstrumentConfig conf;
            int code = 0;
            if (!InstrumentConfig.Dic.TryGetValue(id, out conf) || count < 1)
                code = ERR_NO_ITEM;
            else if ((conf.Ins_buy_type == 0 ? p.Money : p.Coin) < conf.Ins_gold * count)
                code = conf.Ins_buy_type == 0 ? ERR_NO_DIAMONDS : ERR_NO_COINS;
            else
            {
                Pay(c, conf.Ins_buy_type == 0, conf.Ins_gold * count);
                p.Instruments[id] = owned += count;
            }
            c.Send(ClientCmdsCodes.BUY_INSTRUMENT_RESULT, code, new StringKVWrap { Key = id.ToString(), Value = owned.ToString() });
        }
    }
}
