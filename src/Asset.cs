/*
 * Describes an asset to download (source URL, creation time, expiry flag, optional forced file
 * name) and its local stored counterpart.
 */
using System;
using System.Collections.Concurrent;

public class Asset
{
    public string srcUrl;
    public DateTime timeCreated;
    public bool isExpirable;
    public string forceLocalFileName = string.Empty;
}

public class LocalAsset
{
    public string fileName;
    public DateTime timeCreated;
    public bool isExpirable;
    public bool isAsStreamingAsset;
}
