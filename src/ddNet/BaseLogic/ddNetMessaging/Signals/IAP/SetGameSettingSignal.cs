namespace ddNet.BaseLogic.ddNetMessaging.Signals.IAP
{
    /// <summary>Sets one of the account's settings for a game, e.g. an IAP switch.</summary>
    public class SetGameSettingSignal : ddNetBaseSignal<SetGameSettingSignal>
    {
        public string GamePrefix { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
