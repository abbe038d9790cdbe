/*
 * Shape of a JSON catalogue: a variation counter and a version, a creation time, an optional
 * archive path, and a map from key to relative file path.
 */
using System;
using System.Collections.Generic;
using PrideLin;

namespace Quavarel.Net
{
	
	public class S3Catalogue
	{
		public int variation = 0;
		public PrideLin.Version version = UdBuildConstants.buildVersion;
		public string timeCreated = string.Empty;
		public string archive = string.Empty;
		public Dictionary<string, string> files = new Dictionary<string, string>();
		
	}
	
}
