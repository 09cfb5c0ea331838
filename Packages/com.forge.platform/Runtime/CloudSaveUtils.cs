using System;

namespace Forge.Platform
{
    /// <summary>
    /// Utilitários de versão de save compatíveis com Steam Cloud e edição manual.
    /// Formato do arquivo: [4 bytes versão (Little Endian)] + [JSON]
    /// </summary>
    public static class CloudSaveUtils
    {
        /// <summary>
        /// Size of the version prefix that InjectVersion adds and StripVersion removes.
        /// </summary>
        public const int VersionHeaderSize = 4;

        /// <summary>Injeta o cabeçalho de versão no início dos dados.</summary>
        public static byte[] InjectVersion(int version, byte[] data)
        {
            // Null data yields four zero bytes and no body.
            if (data == null) return new byte[VersionHeaderSize];
            var header = BitConverter.GetBytes(version);
            var result = new byte[VersionHeaderSize + data.Length];
            Buffer.BlockCopy(header, 0, result, 0, VersionHeaderSize);
            Buffer.BlockCopy(data,   0, result, VersionHeaderSize, data.Length);
            return result;
        }

        /// <summary>Remove o cabeçalho de versão, retornando os bytes JSON limpos.</summary>
        public static byte[] StripVersion(byte[] data)
        {
            // Null input, or input of four bytes or fewer, comes back as the same array without
            // stripping.
            if (data == null || data.Length <= VersionHeaderSize) return data;
            var result = new byte[data.Length - VersionHeaderSize];
            Buffer.BlockCopy(data, VersionHeaderSize, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Lê o cabeçalho de versão com fallback para JSON puro.
        /// Retorna -1 se os dados forem nulos/curtos, 0 se for JSON puro.
        /// </summary>
        public static int ReadVersion(byte[] data)
        {
            if (data == null || data.Length < VersionHeaderSize) return -1;
            // JSON puro começa com '{' (0x7B), 'e' (0x65) ou 'E' (0x45)
            byte first = data[0];
            // This check runs before the header is read, so a real version whose first byte
            // matches reads as 0. On a little-endian host, version 123 starts with 0x7B and reads
            // as 0.
            if (first == (byte)'{' || first == (byte)'e' || first == (byte)'E')
                return 0;
            return BitConverter.ToInt32(data, 0);
        }
    }
}
