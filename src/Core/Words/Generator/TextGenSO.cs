/*
 * Asset holding one generator, serialized by reference so any implementation fits.
 */
using UnityEngine;

namespace Core.Words.Generator
{
	[CreateAssetMenu]
	public class TextGenSO : ScriptableObject
	{
		[SerializeReference]
		public ITextGenerator generator;
	}
}
