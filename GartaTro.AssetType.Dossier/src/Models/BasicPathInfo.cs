/*
 * Plain data holder pairing a path string with a boolean credentials flag.
 */
using System;

namespace GartaTro.AssetType.Dossier.Models
{
    public class BasicPathInfo
    {
        public string Path { get; set; }
        public Boolean HasCredentials { get; set; }
    }
}
