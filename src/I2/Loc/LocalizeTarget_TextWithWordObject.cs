/*
 * Connects TextWithWordObject components to I2 Localization. A descriptor registered before scene
 * load tells the manager that this target handles that type at priority 90. When localizing, the
 * component's current rawText is reported as the term, and the translation is written back into
 * rawText.
 */
using UnityEngine;

namespace I2.Loc
{
	// This class registers the TextWithWordObject with I2 Localization, so I2 knows how to use it
	public class LocalizeTarget_TextWithWordObject : LocalizeTarget<TextWithWordObject>
	{
		static LocalizeTarget_TextWithWordObject() { AutoRegister(); }

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void AutoRegister()
		{
			ILocalizeTargetDescriptor desc = new LocalizeTargetDesc_Type<global::TextWithWordObject, LocalizeTarget_TextWithWordObject>();
			desc.Name = "TextWithWordObject";
			desc.Priority = 90;
			LocalizationManager.RegisterTarget(desc);
		}


		public override eTermType GetPrimaryTermType(Localize cmp) { return eTermType.Text; }
		public override eTermType GetSecondaryTermType(Localize cmp) { return eTermType.Text; }
		public override bool CanUseSecondaryTerm() { return false; }
		public override bool AllowMainTermToBeRTL() { return false; }
		public override bool AllowSecondTermToBeRTL() { return false; }


		public override void GetFinalTerms(Localize cmp, string Main, string Secondary, out string primaryTerm, out string secondaryTerm)
		{
			// The component's own rawText is the term key, so the Main and Secondary arguments are
			// ignored. With no target the term is null.
			primaryTerm = mTarget ? mTarget.rawText : null;
			secondaryTerm = null;
		}


		public override void DoLocalize(Localize cmp, string mainTranslation, string secondaryTranslation)
		{
			if (mainTranslation == null)
				return;
			// A null translation leaves the text untouched. The assignment is skipped when the
			// text already matches.
			if (mTarget.rawText != mainTranslation) mTarget.rawText = mainTranslation;
		}
	}
}
