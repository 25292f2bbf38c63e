/*
 * Cooperative pause: Pause sets the flags and creates a completion source, workers calling
 * PauseIfRequestedAsync wait on it, and Resume completes it to release them. Pause and Resume
 * raise OnPauseChanged only when the state actually changes.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

public class PauseTokenSource
{
	bool _paused;
	bool _pauseRequested;
	UniTaskCompletionSource<bool> _resumeRequestTcs;

	public PauseToken Token => new PauseToken(this);
	public event Action<bool> OnPauseChanged;
	public bool IsPaused => _paused;

	public void Resume()
	{
		if (!_paused) return;

		// The source is captured before the fields are cleared, so released waiters already see
		// the resumed state.
		var tcs = _resumeRequestTcs;
		_paused = false;
		_pauseRequested = false;
		_resumeRequestTcs = null;
		tcs.TrySetResult(true);
		OnPauseChanged?.Invoke(_paused);
	}

	public void Pause()
	{
		if (_paused) return;

		_pauseRequested = true;
		_resumeRequestTcs = new UniTaskCompletionSource<bool>();
		_paused = true;
		OnPauseChanged?.Invoke(_paused);
	}

	async UniTask WaitForResumeRequestAsync(CancellationToken token)
	{
		using var reg = token.Register(()
			 => _resumeRequestTcs.TrySetCanceled(default));
		await _resumeRequestTcs.Task;
	}

	internal async UniTask PauseIfRequestedAsync(CancellationToken token = default)
	{
		// Returns at once unless a pause is in effect.
		if (!_pauseRequested) return;
		await WaitForResumeRequestAsync(token);
	}
}
