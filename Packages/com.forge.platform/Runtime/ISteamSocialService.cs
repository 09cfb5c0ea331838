namespace Forge.Platform
{
    /// <summary>
    /// Social e convites. Implementados via Steam (Steamworks.NET) ou equivalentes.
    /// Retorna false/null quando a plataforma não suporta.
    /// </summary>
    public interface ISteamSocialService
    {
        /// <summary>
        /// Platforms without an overlay follow the rule above and report false.
        /// </summary>
        bool   IsOverlayActive { get; }
        string PlayerName      { get; }
        /// <summary>
        /// A ulong cannot be null, so implementations choose their own value for unsupported
        /// platforms.
        /// </summary>
        ulong  SteamId         { get; }

        void OpenOverlay(string dialog);
        void OpenStoreOverlay();

        /// <summary>Envia convite de jogo para amigo pelo SteamID.</summary>
        void InviteFriend(ulong friendSteamId, string connectString = "");

        /// <summary>Remote Play Together — inicia sessão RPT com amigo.</summary>
        void ActivateRemotePlayTogether(ulong friendSteamId);

        void ShowRemotePlayInviteOverlay();
    }
}
