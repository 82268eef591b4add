/*
 * Holds only a private constant with a font map asset path.
 */
using UnityEngine;

public class CreateFontMap
{
	private const string ASSET_NAME = "Localization/FontMap.asset";
}
