namespace Forge.Platform
{
    /// <summary>
    /// Abstração de cloud save.
    /// Qualquer implementação (Steam, PlayFab, local) deve respeitar este contrato.
    /// </summary>
    public interface ICloudSaveService
    {
        /// <summary>
        /// The locator's CloudSave is null when no platform is registered, so check that before
        /// this flag.
        /// </summary>
        bool IsAvailable { get; }

        bool    WriteFile(string filename, byte[] data);
        byte[]  ReadFile(string filename);
        bool    DeleteFile(string filename);
        bool    FileExists(string filename);

        /// <summary>Lê o cabeçalho de versão sem parsear o JSON completo.</summary>
        int GetSaveVersion(string filename);
    }
}
