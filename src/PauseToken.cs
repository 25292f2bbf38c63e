/*
 * Lightweight handle on a PauseTokenSource; a default token has no source, so it never reports
 * paused and its await finishes at once.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

public readonly struct PauseToken
{
	readonly PauseTokenSource _source;

	public PauseToken(PauseTokenSource source)
	{
		_source = source;
	}

	public bool IsPaused => _source?.IsPaused ?? false;

	public UniTask PauseIfRequestedAsync(CancellationToken token = default)
	{
		if (_source == null) return UniTask.CompletedTask;
		return _source.PauseIfRequestedAsync(token);
	}

	public void Register(Action<bool> action)
	{
		if (_source != null)
		{
			// Subscribes on the source; with no source this does nothing.
			_source.OnPauseChanged += action;
		}
	}

	public void Unregister(Action<bool> action)
	{
		if (_source != null)
		{
			_source.OnPauseChanged -= action;
		}
	}
}
