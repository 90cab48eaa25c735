/*
 * Serializable data holder for a server number and photo and hash strings.
 */
using System;
using UnityEngine;

[Serializable]
public class VKPhotoUploadResponse
{
	public long server;
	public string photo;
	public string hash;
}
