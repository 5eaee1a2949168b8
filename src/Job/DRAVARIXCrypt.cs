using System;
using System.Text;
using System.Security.Cryptography;

namespace PluginForSMTP.Job
{
  /// <summary>
  /// 暗号化クラス
  /// </summary>
  internal class DRAVARIXCrypt
  {
    #region メソッド /////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 暗号化
    /// </summary>
    /// <param name="sourceString">暗号化する文字列</param>
    /// <param name="password">暗号化のパスワード</param>
    /// <returns>暗号化した文字列</returns>
    /// <exception cref="ArgumentNullException">
    ///   <paramref name="sourceString"/>が<see langword="null"/>です。
    ///   または、
    ///   <paramref name="password"/>が<see langword="null"/>です。
    /// </exception>
    public static string EncryptString( string sourceString, string password )
    {
      try
      {
        // RijndaelManaged オブジェクトを作成
        RijndaelManaged rijndael = new RijndaelManaged();
        
        // パスワードから共有キーと初期化ベクターを作成
        byte[] key, iv;
        // Key and IV are derived before they are assigned; setting them on the object replaces the
        // random values it was created with.
        GenerateKeyFromPassword( password, rijndael.KeySize, out key, rijndael.BlockSize, out iv );
        rijndael.Key = key;
        rijndael.IV = iv;

        // 文字列をバイト型配列に変換
        byte[] sourceBytes = Encoding.UTF8.GetBytes( sourceString );

        // 対象の文字列を暗号化
        ICryptoTransform encryptor = rijndael.CreateEncryptor();
        // TransformFinalBlock adds padding, so the output is a whole number of blocks; an empty
        // string still gives one full block.
        byte[] encryptedBytes = encryptor.TransformFinalBlock( sourceBytes, 0, sourceBytes.Length );
        encryptor.Dispose();

        // 暗号化された文字列を返す
        return System.Convert.ToBase64String( encryptedBytes );
      }
      catch (Exception)
      {
        // The exception is rethrown with its stack trace unchanged, so callers see the original
        // error.
        throw;
      }
    }


    /// <summary>
    /// 復号処理
    /// </summary>
    /// <exception cref="ArgumentNullException">
    ///   <paramref name="sourceString"/>が<see langword="null"/>です。
    ///   または、
    ///   <paramref name="password"/>が<see langword="null"/>です。
    /// </exception>
    /// <exception cref="FormatException">
    ///   <paramref name="sourceString"/> の長さは 4 で割り切れません。
    ///   または、
    ///   <paramref name="sourceString"/> に、Base64 桁以外の文字、2 つ以上の埋め込み記号、またはそれ以外の場所での埋め込み記号が含まれます。
    /// </exception>
    /// <exception cref="CryptographicException">
    ///   有効なパディングがありません。つまり、復号化に使用した key 値または iv 値が、暗号化に使用した値と異なっています。
    /// </exception>
    public static string DecryptString( string sourceString, string password )
    {
      try
      {
        // RijndaelManaged オブジェクトを作成
        RijndaelManaged rijndael = new RijndaelManaged();

        // パスワードから共有キーと初期化ベクターを作成
        byte[] key, iv;
        GenerateKeyFromPassword( password, rijndael.KeySize, out key, rijndael.BlockSize, out iv );
        rijndael.Key = key;
        rijndael.IV = iv;

        // 文字列をバイト型配列に変換
        byte[] sourceBytes = System.Convert.FromBase64String( sourceString );
        
        // 対象の文字列を復号化
        ICryptoTransform decryptor = rijndael.CreateDecryptor();
        // A wrong password or damaged text usually fails here with a CryptographicException on the
        // padding.
        byte[] decryptBytes = decryptor.TransformFinalBlock( sourceBytes, 0, sourceBytes.Length );
        decryptor.Dispose();

        // 復号化された文字列を返す
        return Encoding.UTF8.GetString( decryptBytes );
      }
      catch (Exception)
      {
        throw;
      }
    }


    /// <summary>
    /// 暗号化に必要な Key,Vector を作成
    /// </summary>
    /// <exception cref="ArgumentNullException">
    ///   <paramref name="password"/>が<see langword="null"/>です。
    /// </exception>
    private static void GenerateKeyFromPassword( string password, int keySize, out byte[] key, int blockSize, out byte[] iv )
    {
      // 共有キーのソルトをバイト配列で取得
      byte[] salt = System.Text.Encoding.UTF8.GetBytes( "<SALT_PLACEHOLDER>" );

      // password から Key を生成
      Rfc2898DeriveBytes keyGenerator = new Rfc2898DeriveBytes( password, salt );
      // Both methods call this with the same password and fixed salt, so the key and IV come out
      // the same every time; DecryptString can only undo EncryptString if salt, iteration count
      // and sizes stay identical.
      keyGenerator.IterationCount = 1000;

      // 共有キーと初期化ベクターを作成
      // byte の配列を返します
      key = keyGenerator.GetBytes( keySize / 8 );
      // The IV is the next bytes from the same stream after the key, so the order key-then-IV must
      // be kept. With RijndaelManaged defaults (256-bit key, 128-bit block) this takes 32 bytes
      // for the key, then 16 for the IV.
      iv = keyGenerator.GetBytes( blockSize / 8 );
    }
    #endregion ////////////////////////////////////////////////////////////////////////////////
  }  
}
