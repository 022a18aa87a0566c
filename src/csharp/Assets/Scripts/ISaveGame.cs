/*
 * Saves and loads one object per subclass as a file named after the subclass type. Save reads the
 * encrypted property, whose getter serializes saveObject to JSON and then encrypts it. Load writes
 * the file text into that property's backing field and calls the subclass's Deserialize, which can
 * read decrypted to run Decrypt on demand. Encryption is Rijndael over the UTF-16 bytes of the
 * JSON, with key and IV derived from password and salt by PBKDF2, and the result stored as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using JsonFx.Json;
using UnityEngine;

public abstract class ISaveGame
{
    public string name;

    protected string password;
    protected object saveObject;

    protected bool acceptUnencryptedLoad; // sets if an unencrypted load should be accepted when an encrypted one failed. Might hide actual data loss!
    protected bool encrypt = true; // sets if file actually should be encrypted or not

    protected string _encrypted;
    protected byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    protected string _decrypted;

    /// <summary>
    /// Reading recomputes from saveObject every time; writing stores raw file text without decoding
    /// it.
    /// </summary>
    protected string encrypted
    {
        get
        {
            Serialize();
            Encrypt();
            return _encrypted;
        }
        set { _encrypted = value; }
    }

    protected string decrypted
    {
        get
        {
            Decrypt();
            return _decrypted;
        }
        set { _decrypted = value; }
    }

    public ISaveGame()
    {
        // e.g. a subclass named PlayerSave saves to PlayerSave.sav.
        name = GetType().Name;
    }

    protected virtual void Serialize()
    {
        // With no saveObject, _decrypted keeps its previous value.
        if (saveObject != null)
        {
            decrypted = JsonWriter.Serialize(saveObject);
        }
    }

    protected void Encrypt()
    {
        if (!encrypt)
        {
            _encrypted = _decrypted;
            return;
        }

        byte[] clearData = Encoding.Unicode.GetBytes(_decrypted);
        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
        // Key and IV come from successive GetBytes calls on one derivation stream, so they differ;
        // Decrypt must request them in the same order, 32 then 16, to match.
        byte[] encryptedData = Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        _encrypted = Convert.ToBase64String(encryptedData);
    }

    protected static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
    {
        MemoryStream ms = new MemoryStream();
        Rijndael alg = Rijndael.Create();
        alg.Key = Key;
        alg.IV = IV;
        CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(clearData, 0, clearData.Length);
        // Closing flushes the final padded block into ms; reading ms before this would lose it.
        cs.Close();
        byte[] encryptedData = ms.ToArray();

        return encryptedData;
    }

    protected void Decrypt()
    {
        // With encryption off, text that begins like a JSON object is used as is; anything else
        // falls through to Base64 decoding.
        if (!encrypt && _encrypted[0] == '{')
        {
            _decrypted = _encrypted;
            return;
        }

        if (_encrypted.Length > 0 && _encrypted[0] == '{' && acceptUnencryptedLoad) // if we accept unencrypted loads, try to use old json data
        {
            _decrypted = _encrypted;
            return;
        }

        byte[] cipherData;
        try
        {
            cipherData = Convert.FromBase64String(_encrypted);
        }
        catch (FormatException e) // In case the string has a wrong format (which would mean an unencrypted load previously)
        {
            Debug.LogWarning("Format Exception: " + e.Message);
            if (acceptUnencryptedLoad)
            {
                _decrypted = _encrypted;
            }
            else
            {
                _decrypted = "{}";  // empty json = just don't use saved data step
            }

            return;
        }

        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(password, salt);
        byte[] originalData = Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));

        // Unicode here is UTF-16, matching the encoding Encrypt applied to the clear text.
        _decrypted = Encoding.Unicode.GetString(originalData);
    }

    protected static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
    {
        MemoryStream ms = new MemoryStream();
        Rijndael alg = Rijndael.Create();
        alg.Key = Key;
        alg.IV = IV;
        CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
        cs.Write(cipherData, 0, cipherData.Length);
        // Close flushes the last block and strips padding, so a wrong password or corrupt data
        // tends to fail here rather than at Write; no exception is caught here.
        cs.Close();

        byte[] originalData = ms.ToArray();

        return originalData;
    }

    protected abstract void Deserialize();

    /// <summary>
    /// Returns the full filename for the savegame based on its name, allowing the user to save the file anywhere. This is the ideal place to use Application.persistentDataPath or the like!
    /// </summary>
    /// <returns></returns>
    protected virtual string GetSavefileName()
    {
        return Application.persistentDataPath + "/" + name + ".sav";
    }

    public bool Save()
    {
        if (saveObject == null)
        {
            return false;
        }

        string filename = GetSavefileName();

        try
        {
            // Only IOException is caught; other exceptions from opening the file, such as
            // UnauthorizedAccessException, reach the caller.
            StreamWriter sw = new StreamWriter(filename);
            sw.Write(encrypted);
            sw.Close();
            Debug.Log("saved savegame to " + filename);
        }
        catch (IOException e)
        {
            Debug.LogError("IO Exception occured while trying to save savegame:\n" + e.Message);
            return false;
        }

        return true;
    }

    public bool Load()
    {
        string filename = GetSavefileName();

        if (!File.Exists(filename))
        {
            return false;
        }

        try
        {
            StreamReader sr = new StreamReader(filename);
            // Stores the raw file text; decryption happens only when decrypted is read.
            encrypted = sr.ReadToEnd();
            sr.Close();
        }
        catch (IOException e)
        {
            Debug.LogError("IO Exception occured while trying to load a savegame:\n" + e.Message);
            return false;
        }

        // Deserialize runs only after a successful read, and Load reports true whatever it does.
        Deserialize();

        return true;
    }
}
