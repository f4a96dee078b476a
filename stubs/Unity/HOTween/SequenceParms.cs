// Stand-in for HOTween: SequenceParms, the chained settings of a sequence (loops, completion callback).
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class SequenceParms
	{
		int loops = 1;
		TweenDelegate.TweenCallback onComplete;
		TweenDelegate.TweenCallbackWParms onCompleteWParms;
		object[] onCompleteParms;

		public SequenceParms Loops(int p_loops)
		{
			loops = p_loops;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onCompleteWParms = p_function;
			onCompleteParms = p_funcParms;
			return this;
		}

		internal void Apply(Sequence p_sequence)
		{
			p_sequence._loops = loops;
			p_sequence.onComplete = onComplete;
			p_sequence.onCompleteWParms = onCompleteWParms;
			p_sequence.onCompleteParms = onCompleteParms;
		}
	}
}
