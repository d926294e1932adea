using UnityEngine;
using md5.checksum;

namespace PatchLibrary
{
	/// <summary>
	/// 패치 결과.
	/// 
	/// </summary>
	public class PatchResult {
		/// <summary>
		/// 작업 대상.
		/// </summary>
		/// <value>The target.</value>
		public string target { get; set; }
		/// <summary>
		/// 작업 성공 여부.
		/// </summary>
		/// <value><c>true</c> if is error; otherwise, <c>false</c>.</value>
		public bool isError { get; set; }
		/// <summary>
		/// 결과 요약문.
		/// </summary>
		/// <value>The result code.</value>
		public ResultCode resultCode { get; set; }
		/// <summary>
		/// 상세 결과문.
		/// </summary>
		/// <value>The detail result code.</value>
		public string detailResultCode { get; set; }
		/// <summary>
		/// 결과 내용.
		/// </summary>
		/// <value>The result string.</value>
		public string resultString { get; set; }
		/// <summary>
		/// 작업 결과 대상.
		/// </summary>
		/// <value>The result object.</value>
		public object resultObject { get; set; }
	}

	/// <summary>
	/// 패치 파일 정보.
	/// </summary>
	public class PatchFileInfo
	{
		/// <summary>
		/// 파일 이름.
		/// </summary>
		/// <value>The name.</value>
		public string name { get; set; }
		/// <summary>
		/// 버전.
		/// </summary>
		/// <value>The version.</value>
		public int version { get; set; }
		/// <summary>
		/// checksum 값.
		/// </summary>
		/// <value>The md5.</value>
		public string md5 { get; set; }
		/// <summary>
		/// 경로.
		/// </summary>
		/// <value>The URL.</value>
		public string url { get; set; }
	}

	/// <summary>
	/// 클라이언트 패치 파일 정보.
	/// </summary>
	public class ClientPatchInfo
	{
		/// <summary>
		/// 클라이언트 버전.
		/// </summary>
		/// <value>The name.</value>
		public string name { get; set; }
		/// <summary>
		/// 버전.
		/// </summary>
		/// <value>The version.</value>
		public int version { get; set; }
	}

	public class DownloadDataInfo
	{
		/// <summary>
		/// 리소스 데이터.
		/// </summary>
		/// <value>The data.</value>
		public LoadDataInfo data { get; set; }
		/// <summary>
		/// 존재 유무.
		/// </summary>
		/// <value><c>true</c> if exist; otherwise, <c>false</c>.</value>
		public bool exist { get; set; }
	}

	/// <summary>
	/// 로드 리소스에 대한 정보.
	/// </summary>
	public class LoadDataInfo
	{
		/// <summary>
		/// 리소스 명.
		/// </summary>
		public readonly string name;
		/// <summary>
		/// 경로.
		/// </summary>
		public readonly string url;
		/// <summary>
		/// 버전.
		/// </summary>
		public readonly int version;
		/// <summary>
		/// Checksum 값.
		/// </summary>
		public readonly string md5;
		/// <summary>
		/// 파일 이름의 Checksum 값.
		/// </summary>
		public readonly string name_md5;
		/// <summary>
		/// 파일 크기.
		/// </summary>
		public readonly long size;
		/// <summary>
		/// 서버에 있는 데이터인지 파악.
		/// </summary>
		/// <value><c>true</c> if is download; otherwise, <c>false</c>.</value>
		public bool isLocked { get; set; }
		/// <summary>
		/// FACTorIO 파일 형식을 파악해 준비, 로드, 사용중 3개의 상태를 준다.
		/// </summary>
		/// <value>The state of the asset bundle.</value>
		public AssetBundleState assetBundleState { get; set; }

		public LoadDataInfo(string name, string url, int version, string md5, long size)
		{
			this.name = name;
			this.url = url;
			this.version = version;
			this.md5 = md5;
			name_md5 = MD5.GetMD5Hash(name);
			this.size = size;
			assetBundleState = AssetBundleState.Ready;
		}
	}
}
