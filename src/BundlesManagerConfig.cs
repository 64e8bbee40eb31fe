/*
 * Holds one path constant, the folder text BundlesManager writes into its properties URL.
 */
using UnityEngine;

public class BundlesManagerConfig
 {
 	public const string Path = "2.2.5.unity5.0China";
 }
