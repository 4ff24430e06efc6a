// Stand-in for Xbox Live / System Link networking and sign-in (declarations).
namespace Quasar.GameUtils.Network
{
    public partial interface INetworkGamer { }
    public partial interface ILocalNetworkGamer : INetworkGamer { }
    public partial interface IAvailableSession { }
    public partial interface IAvailableSessionCollection { }
    public partial interface IPacketWriter { }
    public partial interface IPacketReader { }
    public partial interface ISessionProperties { }
    public partial class Session : System.IDisposable { }
    public partial class NetworkInterface { }
    public partial class NetworkSessionJoinException : System.Exception { }
    public enum SessionType { PlayerMatch, LocalMatch, Online = PlayerMatch, SystemLink = LocalMatch }
    public enum SessionState { Lobby, Playing, Ended }
    public enum SessionEndReason { LocalGamerLeft, Local = LocalGamerLeft, RemoteGamerLeft }
    public enum SessionJoinError { Unknown, Error = Unknown, Full, NotJoinable, NotFound }
    [System.Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = Reliable | InOrder }
    public partial class InviteAcceptedArgs : System.EventArgs { }
    public partial class SessionEndedEventArgs : System.EventArgs { }
    public partial class GamerJoinedEventArgs : System.EventArgs { }
    public partial class GamerLeftEventArgs : System.EventArgs { }
    public partial class GameStartedEventArgs : System.EventArgs { }
}
namespace Quasar.GameUtils.XBLIG.Network { public static partial class XBLIGNetworkInterface { } }
namespace Quasar.GameUtils.Game
{
    public partial interface ISignedInGamer { }
    public enum GamerPresenceMode
    {
        AnsweredQuestions, AtMainMenu, AtMenu, CharacterMenu, CompletedBonusGamePoints, Customize,
        CustomizingCharacterOrSkill, FoundMatchingTournament, Loading, MainMenuUI, Menu_SettingsOptions,
        Menus, MultiplayerModeSelect, SelectingSettings, WatchingCutScene
    }
}
namespace Quasar.GameUtils.Player { public static partial class Player { } }
namespace Microsoft.Xna.Framework.GamerServices
{
    public static partial class Guide { }
    public partial class Gamer { }
}
