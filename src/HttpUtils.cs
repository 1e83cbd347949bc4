/*
 * Static helpers for blocking HTTP GET and POST over HttpWebRequest. A dictionary is joined into
 * key=value pairs; GET appends them to the url, and the form POST encodes them with the named
 * encoding and sends them as an url-encoded body through the byte-array POST. The Read...ToText
 * methods wrap the request in using, so the response is closed once its body is decoded. The Do...
 * methods return the open response, and the caller must dispose it. Every call blocks the calling
 * thread until the response arrives.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;

public class HttpUtils
{
	public const string GET = "GET";
	public const string POST = "POST";

	public const string FORM_URLENCODE = "application/x-www-form-urlencoded";
	public const string FORM_DATA = "multipart/form-data";
	public const string XML = "text/xml";
	public const string JSON = "application/json";
	public const string STREAM = "application/octet-stream";

	public const string ASCII = "us-ascii";
	public const string UTF7 = "utf-7";
	public const string UTF8 = "utf-8";
	public const string UTF16 = "utf-16";
	public const string GB2312 = "gb2312";
	public const string BIG5 = "big5";

	/// <summary>
	/// Joins pairs in the dictionary's enumeration order, appending keys and values as given with
	/// no escaping, so {a:1, b:2} gives "a=1&amp;b=2"; null or empty input gives an empty string.
	/// </summary>
	public static string MakeKeyValuePairsToText(IDictionary<string, string> requestParams)
	{
		if (requestParams == null || requestParams.Count == 0)
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder();

		int i = 0;
		foreach (KeyValuePair<string, string> pair in requestParams)
		{
			// The counter puts "&" only between pairs, never before the first one.
			if (i > 0)
			{
				sb.Append("&");
			}

			sb.Append(pair.Key).Append("=").Append(pair.Value);
			i++;
		}
		string url = sb.ToString();
		UnityEngine.Debug.Log("MakeKeyValuePairsToText: " + url);
		return url;
	}

	/// <summary>
	/// Null or empty params return baseUrl unchanged, without adding a "?".
	/// </summary>
	public static string MakeHttpGetUrl(string baseUrl, IDictionary<string, string> requestParams)
	{
		if (requestParams == null || requestParams.Count == 0)
		{
			return baseUrl;
		}

		StringBuilder sb = new StringBuilder();

		sb.Append(baseUrl);
		// A url that already has a query gets the pairs after an "&".
		if (!baseUrl.Contains("?"))
		{
			sb.Append("?");
		}
		else if (!baseUrl.EndsWith("?") && !baseUrl.EndsWith("&"))
		{
			sb.Append("&");
		}

		sb.Append(MakeKeyValuePairsToText(requestParams));

		string url = sb.ToString();

		UnityEngine.Debug.Log("MakeHttpGetUrl: " + url);
		return url;
	}

	/// <summary>
	/// Copies the whole body through a 10240-byte buffer until Read returns 0, so a body of any
	/// length is collected; the stream is closed but the response itself is left to the caller.
	/// </summary>
	public static byte[] ReadHttpResponseToBytes(WebResponse response)
	{
		using (Stream stream = response.GetResponseStream())
		{
			byte[] bytes = new byte[10240];
			using (MemoryStream ms = new MemoryStream())
			{
				int length = 0;
				while ((length = stream.Read(bytes, 0, bytes.Length)) > 0)
				{
					ms.Write(bytes, 0, length);
				}
				return ms.ToArray();
			}
		}
	}

	/// <summary>
	/// Decodes the whole body with the caller's encoding; the charset the server declares is not
	/// consulted.
	/// </summary>
	public static string ReadHttpResponseToText(WebResponse response, Encoding encoding)
	{
		using (Stream stream = response.GetResponseStream())
		{
			using (StreamReader sr = new StreamReader(stream, encoding))
			{
				return sr.ReadToEnd();
			}
		}
	}

	/// <summary>
	/// The returned response is still open, and the caller owns it.
	/// </summary>
	public static HttpWebResponse DoHttpGet(string baseUrl, IDictionary<string, string> headers, IDictionary<string, string> requestParams)
	{
		try
		{
			string url = MakeHttpGetUrl(baseUrl, requestParams);

			HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
			request.Method = GET;

			if (headers != null && headers.Count > 0)
			{
				foreach (KeyValuePair<string, string> pair in headers)
				{
					request.Headers.Add(pair.Key, pair.Value);
				}
			}

			return request.GetResponse() as HttpWebResponse;
		}
		catch (Exception e)
		{
			throw e;
		}
	}

	public static string ReadHttpGetToText(string baseUrl, IDictionary<string, string> headers, IDictionary<string, string> requestParams, string encodingName)
	{
		try
		{
			using (HttpWebResponse response = DoHttpGet(baseUrl, headers, requestParams))
			{
				// Encoding names are lower-cased before lookup, so "UTF-8" and "utf-8" resolve to
				// the same encoding.
				return ReadHttpResponseToText(response, Encoding.GetEncoding(encodingName.ToLower()));
			}
		}
		catch (Exception e)
		{
			throw e;
		}
	}

	/// <summary>
	/// Sends raw bytes with ContentLength taken from postData; a non-empty encoding name gives a
	/// content type such as "application/json;charset=utf-8", and a null or empty name leaves it
	/// bare.
	/// </summary>
	public static HttpWebResponse DoHttpPost(string url, IDictionary<string, string> headers, byte[] postData, string contentType, string encodingName)
	{
		try
		{
			HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
			request.Method = POST;

			if (!string.IsNullOrEmpty(encodingName))
			{
				contentType = contentType + ";charset=" + encodingName.ToLower();
			}

			request.ContentType = contentType;
			request.ContentLength = postData.Length;

			if (headers != null && headers.Count > 0)
			{
				foreach (KeyValuePair<string, string> pair in headers)
				{
					request.Headers.Add(pair.Key, pair.Value);
				}
			}

			// The body is written and its stream closed before GetResponse, which then waits for
			// the reply.
			using (Stream stream = request.GetRequestStream())
			{
				stream.Write(postData, 0, postData.Length);
			}

			return request.GetResponse() as HttpWebResponse;
		}
		catch (Exception e)
		{
			throw e;
		}
	}

	public static HttpWebResponse DoHttpPost(string url, IDictionary<string, string> headers, IDictionary<string, string> requestParams, string encodingName)
	{
		try
		{
			// The same encoding turns the form text into bytes and is named as the charset in the
			// content type.
			string urlEncodeData = MakeKeyValuePairsToText(requestParams);
			Encoding encoding = Encoding.GetEncoding(encodingName.ToLower());
			byte[] data = encoding.GetBytes(urlEncodeData);
			return DoHttpPost(url, headers, data, FORM_URLENCODE, encodingName);
		}
		catch (Exception e)
		{
			throw e;
		}
	}

	public static string ReadHttpPostToText(string url, IDictionary<string, string> headers, IDictionary<string, string> requestParams, string encodingName)
	{
		try
		{
			using (HttpWebResponse response = DoHttpPost(url, headers, requestParams, encodingName))
			{
				// The reply is decoded with the same encoding that was used for the request.
				return ReadHttpResponseToText(response, Encoding.GetEncoding(encodingName.ToLower()));
			}
		}
		catch (Exception e)
		{
			throw e;
		}
	}
}
