/*
 * Flies coin and score tokens along curved paths across the UI to a player's panel, or to the
 * counters of the player active on this device, and reports the end of each flight through a
 * promise. Every public method picks a destination, builds a temporary target object there, and
 * starts a coroutine that moves the token along a quadratic Bézier curve whose control point is
 * offset from that target. The finishing callback credits the gold or score to the panel and plays
 * a sound. It then makes another player's panel hop, despawns the token and the temporary target,
 * and resolves the deferred.
 */
using Assets.Scripts.Commands.Display;
using ddNet.Logic.IXS.Model;
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TokenAnimationHelper : zfMonoBehaviourSingleton<TokenAnimationHelper>
{
    [SerializeField] private RectTransform ScreenCenter;
    /// <summary>
    /// Two coins fly to the seller: the buyer's coin, and the shop's price coin 0.125 s later. Each
    /// arrival calls CoinArrived with the full cost. The promise resolves only after the second
    /// coin lands.
    /// </summary>
    public Promise BuyTile(Guid buyingplayerId, Guid fromplayerId, int pieceId, int cost)
    {
        var def = new Deferred();
        var fromLocalPlayer = GameDisplayCommand.IsActive(buyingplayerId);
        var buyFromLocal = GameDisplayCommand.IsActive(fromplayerId);
        // If the buyer is active on this device, the flying coin is the shop preview; otherwise it
        // is the coin token from the buyer's panel.
        var buyerCoin = fromLocalPlayer ? zfMonoBehaviourSingleton<CommerceController>.Instance.GetShopPreview() : zfMonoBehaviourSingleton<TurnOrderController>.Instance.GetPlayerInfo(buyingplayerId).GetCoinToken();
        var shopCoin = buyFromLocal ? zfMonoBehaviourSingleton<CommerceController>.Instance.GetPricingCoin(pieceId) : zfMonoBehaviourSingleton<PlayerShopController>.Instance.GetPlayerShop(fromplayerId).GetTileShop(pieceId).GetCoin();
        // Reparenting keeps the world position, so both coins now share this object's coordinate
        // space with the rect returned by CreateTarget.
        buyerCoin.transform.SetParent(transform);
        shopCoin.transform.SetParent(transform);
        var fromPlayerInfo = zfMonoBehaviourSingleton<TurnOrderController>.Instance.GetPlayerInfo(fromplayerId);
        Transform target = buyFromLocal ? zfMonoBehaviourSingleton<CommerceController>.Instance.GetCoinVisual() : fromPlayerInfo.GetCoinTarget();
        var targetRect = CreateTarget(target);
        var targetPos = targetRect.anchoredPosition;
        // The control point bends the path away from the target. With the target at (40, -60) for
        // a remote seller, the control is (340, -60), and halfway along the coin is 150 units to
        // the right of the straight line.
        var center = buyFromLocal ? new Vector2(100, 200) : new Vector2(300, 0);
        center += targetPos;
        // The flight lasts 1.45 times the shared GUI duration; 0.4 gives 0.58 s.
        float duration = zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 1.45f;
        var endScale = buyFromLocal ? 0.5f : 0.3f;
        MonoBehaviourSingleton<SoundManager>.Instance.Play("PlaceCoin");
        StartCoroutine(Move(buyerCoin.GetComponent<RectTransform>(), Vector3.one * endScale, center, targetPos, duration, 0f, () =>
        {
            CoinArrived(fromPlayerInfo, buyFromLocal, cost, duration);
            TrashMan.despawn(buyerCoin);
        }));
        // Matches the 0.125 s delay passed to the second Move, so the second sound plays as the
        // shop coin starts moving.
        Run.After(0.125f, () =>
        {
            MonoBehaviourSingleton<SoundManager>.Instance.Play("PlaceCoin");
        });
        StartCoroutine(Move(shopCoin.GetComponent<RectTransform>(), Vector3.one * endScale, center, targetPos, duration, 0.125f, () =>
        {
            CoinArrived(fromPlayerInfo, buyFromLocal, cost, duration);
            TrashMan.despawn(shopCoin);
            TrashMan.despawn(targetRect.gameObject);
            // Resolving comes after the target's despawn, so a caller continuing on the promise
            // sees no leftover target.
            Run.After(0.01f, () => def.Resolve());
        }));
        return def.Promise();
    }

    /// <summary>
    /// Flies one income coin. When the player is not local, badge widens the control offset from
    /// 300 to 700 along x.
    /// </summary>
    public Promise GainIncome(Guid gainingPlayer, int gold, GameObject coinToken, bool badge)
    {
        var def = new Deferred();
        MonoBehaviourSingleton<SoundManager>.Instance.Play("PlaceCoin");
        var isLocal = GameDisplayCommand.IsActive(gainingPlayer);
        var playerInfo = zfMonoBehaviourSingleton<TurnOrderController>.Instance.GetPlayerInfo(gainingPlayer);
        coinToken.transform.SetParent(transform);
        Transform target = isLocal ? zfMonoBehaviourSingleton<CommerceController>.Instance.GetCoinVisual() : playerInfo.GetCoinTarget();
        var targetRect = CreateTarget(target);
        var targetPos = targetRect.anchoredPosition;
        var center = isLocal ? new Vector2(100, 200) : badge ? new Vector2(700, 0) : new Vector2(300, 0);
        center += targetPos;
        float duration = zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 1.45f;
        var endScale = isLocal ? 0.5f : 0.3f;

        StartCoroutine(Move(coinToken.GetComponent<RectTransform>(), Vector3.one * endScale, center, targetPos, duration, 0f, () =>
        {
            CoinArrived(playerInfo, isLocal, gold, duration);
            TrashMan.despawn(coinToken);
            TrashMan.despawn(targetRect.gameObject);
            def.Resolve();
        }));
        return def.Promise();
    }

    /// <summary>
    /// Same flight as GainIncome, aimed at the score display, and ends with score instead of gold.
    /// The panel's Score call gets true here, while TurnGoldToScore passes false.
    /// </summary>
    public Promise GainScore(Guid gainingPlayer, int score, GameObject coinToken)
    {
        var def = new Deferred();
        var isLocal = GameDisplayCommand.IsActive(gainingPlayer);
        var playerInfo = zfMonoBehaviourSingleton<TurnOrderController>.Instance.GetPlayerInfo(gainingPlayer);
        var target = CreateTarget(isLocal ? zfMonoBehaviourSingleton<CommerceController>.Instance.GetScoreVisual() : playerInfo.GetScoreTarget());
        var rect = coinToken.GetComponent<RectTransform>();
        coinToken.transform.SetParent(transform);

        float duration = zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 1.45f;
        var endScale = isLocal ? 0.3f : 0.1f;
        var targetPos = target.anchoredPosition;
        var center = isLocal ? new Vector2(-50, 100) : new Vector2(300, 0);
        center += targetPos;
        StartCoroutine(Move(rect, Vector3.one * endScale, center, targetPos, duration, 0f, () =>
        {
            playerInfo.Score(score, true);
            MonoBehaviourSingleton<SoundManager>.Instance.Play("CollectScore");
            if (isLocal)
                zfMonoBehaviourSingleton<CommerceController>.Instance.AddScore(score);
            else
                Hop(playerInfo.transform, duration);
            TrashMan.despawn(coinToken);
            TrashMan.despawn(target.gameObject);
            def.Resolve();
        }));
        return def.Promise();
    }

    /// <summary>
    /// A coin reaches a player: the gold counts up on the panel and, for the player at the device,
    /// on the counter; another player's panel hops.
    /// </summary>
    private void CoinArrived(PlayerStatsController info, bool isLocal, int gold, float duration)
    {
        // The panel is credited in both branches; the local counter is updated as well only for
        // the player active on this device.
        info.Income(gold);
        MonoBehaviourSingleton<SoundManager>.Instance.Play("CollectCoin");
        if (isLocal)
            zfMonoBehaviourSingleton<CommerceController>.Instance.AddCoins(gold);
        else
            Hop(info.transform, duration);
    }

    /// <summary>
    /// Punch-tweens the panel to 1.2 scale over duration. It then forces localScale back to one, so
    /// overlapping hops cannot leave the panel enlarged.
    /// </summary>
    private void Hop(Transform panel, float duration)
    {
        Go.to(panel, duration, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch).onComplete((x) =>
        {
            panel.localScale = Vector3.one;
        }));
    }

    /// <summary>
    /// Creates an empty rect under target with zero anchored position, then moves it here while
    /// keeping its world position. Its anchoredPosition then gives the target's spot in this
    /// object's space, which Move interpolates toward. The caller must despawn it.
    /// </summary>
    private RectTransform CreateTarget(Transform target)
    {
        var gameObject = new GameObject();
        gameObject.name = "AnimationTarget";
        gameObject.transform.SetParent(target);
        var rect = gameObject.AddComponent<RectTransform>();
        rect.anchoredPosition = Vector2.zero;
        rect.transform.localScale = Vector3.one;
        rect.transform.SetParent(transform);
        return rect;
    }

    /// <summary>
    /// A gold coin flies toward the score display and turns into a "1" score token halfway. Only
    /// the target is despawned here; MoveAndTransformToScore despawns whichever token is still
    /// flying.
    /// </summary>
    public Promise TurnGoldToScore(Guid gainingPlayer, GameObject coinToken)
    {
        var def = new Deferred();
        var isLocal = GameDisplayCommand.IsActive(gainingPlayer);
        var playerInfo = zfMonoBehaviourSingleton<TurnOrderController>.Instance.GetPlayerInfo(gainingPlayer);
        Transform target = isLocal ? zfMonoBehaviourSingleton<CommerceController>.Instance.GetScoreVisual() : playerInfo.GetScoreTarget();
        var targetRect = CreateTarget(target);
        var rect = coinToken.GetComponent<RectTransform>();
        coinToken.transform.SetParent(transform);

        float duration = zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 1.45f;
        var endScale = isLocal ? 0.3f : 0.1f;
        var targetPos = targetRect.anchoredPosition;
        var center = isLocal ? new Vector2(-50, 100) : new Vector2(300, 0);
        center += targetPos;
        StartCoroutine(MoveAndTransformToScore(rect, Vector3.one * endScale, center, targetPos, duration, 0f, () =>
        {
            playerInfo.Score(1, false);
            MonoBehaviourSingleton<SoundManager>.Instance.Play("CollectScore");
            if (isLocal)
                zfMonoBehaviourSingleton<CommerceController>.Instance.AddScore(1);
            else
            {
                Go.to(playerInfo.transform, duration, new GoTweenConfig().scale(1.2f).setEaseType(GoEaseType.Punch).onComplete((x) =>
                {
                    playerInfo.transform.localScale = Vector3.one;
                }));
            }
            TrashMan.despawn(targetRect.gameObject);
            def.Resolve();
        }));
        return def.Promise();
    }

    /// <summary>
    /// Computes a quadratic Bézier point by nested lerps. With start (0,0), control (300,0), end
    /// (0,0) and t = 0.5, both inner points are (150,0), so the result is (150,0). Vector2.Lerp
    /// clamps t to [0,1], so a t past 1 yields end.
    /// </summary>
    Vector2 LerpBezierPosition(Vector2 start, Vector2 end, Vector2 control, float t)
    {
        var p1 = Vector2.Lerp(start, control, t);
        var p2 = Vector2.Lerp(control, end, t);
        return Vector2.Lerp(p1, p2, t);
    }

    /// <summary>
    /// Start position and scale are read after the delay, so a token moved during the wait starts
    /// from where it then is. timer advances by deltaTime/duration and reaches 1 after about
    /// duration seconds. Overshoot on the last frame is clamped, so the token ends exactly at
    /// endPos and endScale.
    /// </summary>
    IEnumerator Move(RectTransform entity, Vector3 endScale, Vector2 controlPos, Vector2 endPos, float duration, float delay, System.Action finishAction)
    {
        yield return new WaitForSeconds(delay);
        float timer = 0f;
        var startScale = entity.transform.localScale;
        var startPos = entity.anchoredPosition;
        while (timer < 1f)
        {
            timer += Time.deltaTime * (1f / duration);
            entity.anchoredPosition = LerpBezierPosition(startPos, endPos, controlPos, timer);
            entity.transform.localScale = Vector3.Lerp(startScale, endScale, timer);
            yield return 0;
        }
        // finishAction is queued through Run.After rather than called inline.
        if (finishAction != null) Run.After(0f, finishAction);
    }

    /// <summary>
    /// Same motion as Move, but on the first frame where timer passes 0.5 the coin is swapped for a
    /// score token. Because the check also runs on the frame where timer reaches 1, the swap
    /// happens exactly once even for very short durations.
    /// </summary>
    IEnumerator MoveAndTransformToScore(RectTransform entity, Vector3 endScale, Vector2 controlPos, Vector2 endPos, float duration, float delay, System.Action finishAction)
    {
        yield return new WaitForSeconds(delay);
        float timer = 0f;
        var startScale = entity.transform.localScale;
        var startPos = entity.anchoredPosition;
        var token = entity;
        var transformed = false;
        while (timer < 1f)
        {
            timer += Time.deltaTime * (1f / duration);
            token.anchoredPosition = LerpBezierPosition(startPos, endPos, controlPos, timer);
            token.transform.localScale = Vector3.Lerp(startScale, endScale, timer);
            if (timer > 0.5f && !transformed)
            {
                // The replacement is spawned at the coin's current world position and x scale.
                // Start position and control are unchanged, so the path continues seamlessly.
                var t = GetScoreToken(token.transform.position, 1, token.transform.localScale.x);
                TrashMan.despawn(token.gameObject);
                token = t.GetComponent<RectTransform>();
                transformed = true;
            }
            yield return 0;
        }
        if (finishAction != null) Run.After(0f, finishAction);
        TrashMan.despawn(token.gameObject);
    }

    /// <summary>
    /// Takes a score-token prefab from the pool and places it here at the given world position and
    /// uniform scale. It writes score into the first Text found among its children.
    /// </summary>
    public GameObject GetScoreToken(Vector3 position, int score, float scale)
    {
        var token = TrashMan.spawn(zfMonoBehaviourSingleton<Prefabholder>.Instance.GetScoreToken());
        token.transform.SetParent(transform);
        token.transform.localScale = Vector3.one * scale;
        token.transform.position = position;

        var val = token.GetComponentInChildren<Text>();
        val.text = score.ToString();
        return token;
    }
}
