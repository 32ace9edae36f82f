/*
 * Keeps fields in the order they were added and builds a new WWWForm from them on each GetData or
 * GetHeaders call, with the checksum appended as the last field. Only values enter the hash,
 * joined without separators, so order matters: fields a=1 then b=23 hash "123" followed by the
 * secret, the same as a=12 then b=3.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

// A server post's form whose fields are signed: "checksum" is the MD5 of the values in the order
// they were added, followed by RSPostServer.secret.
public class WWWFormWithChecksum {
	private List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

	public void AddField(string fieldName, string value)
	{
		// A null value is sent and hashed as an empty string, so the form and the checksum agree.
		fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
	}

	public void AddField(string fieldName, int value)
	{
		AddField(fieldName, value.ToString());
	}

	private string GetChecksum()
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> field in fields) {
			sb.Append(field.Value);
		}
		sb.Append(RSPostServer.secret);
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(sb.ToString()));
		// The result is 32 lowercase hex characters.
		return System.Convert.ToHexString(hash).ToLowerInvariant();
	}

	private WWWForm GetForm()
	{
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> field in fields) {
			form.AddField(field.Key, field.Value);
		}
		form.AddField("checksum", GetChecksum());
		return form;
	}

	/// <summary>
	/// Each call rebuilds the form, so fields added since the last call are included and
	/// checksummed.
	/// </summary>
	public byte[] GetData()
	{
		return GetForm().data;
	}

	public Dictionary<string, string> GetHeaders()
	{
		return GetForm().headers;
	}

	public string GetDebugURL()
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> field in fields) {
			sb.Append(sb.Length == 0 ? "?" : "&").Append(field.Key).Append('=').Append(System.Uri.EscapeDataString(field.Value));
		}
		return sb.ToString();
	}
}
