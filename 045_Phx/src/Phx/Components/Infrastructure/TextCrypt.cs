/*
 * Two helpers that encrypt UTF-8 text with DES into Base64 and back, both using DES.Create
 * defaults (CBC mode, PKCS7 padding) and the same fixed IV, so equal input always yields equal
 * output. TextCrypt keys with the executing assembly's public key token, TextCryptLow with a fixed
 * ASCII key, so text encrypted by one class is not readable by the other; AccessSecurity reads its
 * configuration file through TextCryptLow.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Phx.Components.Infrastructure;

public static class TextCrypt
{
    private static readonly AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
    /// <summary>
    /// The public key token of a strong-named assembly is 8 bytes, the key size DES requires.
    /// </summary>
    private static readonly byte[] encryptionKey = assemblyName.GetPublicKeyToken();
    private static readonly byte[] codeIV = { 21, 3, 32, 5, 1, 38, 8, 99 };

    public static string Decrypt(string codedText)
    {
        DES des = DES.Create();
        // Invalid Base64 throws FormatException; a wrong key or damaged data can make
        // FlushFinalBlock throw CryptographicException.
        byte[] decodedValue = Convert.FromBase64String(codedText);

        using MemoryStream memoryStream = new();
        CryptoStream cryptoStream = new(memoryStream, des.CreateDecryptor(encryptionKey, codeIV), CryptoStreamMode.Write);
        cryptoStream.Write(decodedValue, 0, decodedValue.Length);
        // FlushFinalBlock processes the last padded block; without it the output would lack its
        // final bytes.
        cryptoStream.FlushFinalBlock();
        byte[] buffer = memoryStream.ToArray();

        return Encoding.UTF8.GetString(buffer);
    }

    public static string Encrypt(string text)
    {
        DES des = DES.Create();
        byte[] inputBytes = Encoding.UTF8.GetBytes(text);

        using MemoryStream memoryStream = new();
        CryptoStream cryptoStream = new(memoryStream, des.CreateEncryptor(encryptionKey, codeIV), CryptoStreamMode.Write);
        cryptoStream.Write(inputBytes, 0, inputBytes.Length);
        cryptoStream.FlushFinalBlock();
        byte[] buffer = memoryStream.ToArray();

        return Convert.ToBase64String(buffer);
    }
}

internal static class TextCryptLow
{
    /// <summary>
    /// Unlike TextCrypt's key, this one does not depend on how the assembly is signed.
    /// </summary>
    private static readonly byte[] encryptionKey = Encoding.ASCII.GetBytes("KEY_HERE");
    private static readonly byte[] codeIV = { 21, 3, 32, 5, 1, 38, 8, 99 };
    internal static string Decrypt(string codedText)
    {
        DES des = DES.Create();
        byte[] decodedValue = Convert.FromBase64String(codedText);

        using MemoryStream memoryStream = new();
        CryptoStream cryptoStream = new(memoryStream, des.CreateDecryptor(encryptionKey, codeIV), CryptoStreamMode.Write);
        cryptoStream.Write(decodedValue, 0, decodedValue.Length);
        cryptoStream.FlushFinalBlock();
        byte[] buffer = memoryStream.ToArray();

        return Encoding.UTF8.GetString(buffer);
    }

    internal static string Encrypt(string text)
    {
        DES des = DES.Create();
        byte[] inputBytes = Encoding.UTF8.GetBytes(text);

        using MemoryStream memoryStream = new();
        CryptoStream cryptoStream = new(memoryStream, des.CreateEncryptor(encryptionKey, codeIV), CryptoStreamMode.Write);
        cryptoStream.Write(inputBytes, 0, inputBytes.Length);
        cryptoStream.FlushFinalBlock();
        byte[] buffer = memoryStream.ToArray();

        return Convert.ToBase64String(buffer);
    }
}
