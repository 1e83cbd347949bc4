/*
 * Holds two string constants, each equal to the text after its s_ prefix.
 */
using UnityEngine;

public class Strings
{
	public const string s_品牌列表 = "品牌列表";
	public const string s_品牌名称 = "品牌名称";

}
