/*
 * Turns Chinese text into a sequence matcher. Each Han character becomes a choice built from the
 * character and its distinct toneless pinyin readings, with ü written as v. Other characters match
 * literally, and an unskippable space sits between every pair of neighbours.
 */
using System.Linq;
using WordMatch;

namespace Language
{
	public class ChineseLanguage : SingletonSO<ChineseLanguage>
	{
		public WordMatchBase ChineseToWordMatch(string chineseText)
		{
			return new WordMatchSequence(hyjiacan.py4n
				.Pinyin4Net
				.GetPinyinArray(chineseText, hyjiacan.py4n.PinyinFormat.WITHOUT_TONE | hyjiacan.py4n.PinyinFormat.WITH_V)
				.Select<hyjiacan.py4n.PinyinItem, WordMatchBase>(item =>
				{
					if (item.IsHanzi)
						return new WordMatchChoice(item.RawChar.ToString(), item.Distinct());
					else
						return new WordMatchSimple(item.RawChar.ToString());
				})
				.ToArray()
				.InsertInBetween(WordMatchChoice.UnskippableSpace));
		}
	}
}
