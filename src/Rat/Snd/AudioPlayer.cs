/*
 * Plays sound effects and one background track through the platform audio API, resolving all file
 * paths under /Application/Data/. Effects are loaded once by name, and each PlaySound creates a
 * new SoundPlayer that stays in a list until Update finds it stopped and disposes it. Background
 * music uses one Bgm and one BgmPlayer at a time, replaced on each PlayBGM. The pause, resume,
 * volume and status methods act on that player, and before the first PlayBGM they do nothing or
 * return a default.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace Rat.Snd
{
  public class AudioPlayer : IDisposable
  {
    private BgmPlayer     mainBgmPlayer = null;
    private Bgm           bgm           = null;
    private DisposableDict<string, Sound>  sounds = new DisposableDict<string, Sound>(); // 格納するサウンド
    /// <summary>
    /// Holds players of effects that are still sounding or not yet collected. The list only shrinks
    /// when Update runs, so it keeps growing if Update is not called.
    /// </summary>
    private List<SoundPlayer> soundPlayers = new List<SoundPlayer>();

    public AudioPlayer()
    {
    }

    //------------------------------------------------------------------------
    // BGMプレイヤーとBGMを破棄する
    public void Dispose()
    {
      if(mainBgmPlayer != null)
        mainBgmPlayer.Dispose();
      if(bgm != null)
        bgm.Dispose();
    }

    //------------------------------------------------------------------------
    // サウンドプレイヤーの更新
    public void Update()
    {
      // プレイが終了しているものを探して、削除する
      soundPlayers.RemoveAll(CheckAndDisposeSoundPlayer);
    }
    //--------------------------------
    public bool CheckAndDisposeSoundPlayer(SoundPlayer player)
    {
      // Serves as the RemoveAll predicate in Update: a stopped player is disposed here, and
      // returning true drops it from the list in the same pass.
      if(player.Status == SoundStatus.Stopped)
      {
        player.Dispose();
        return true;
      }
      return false;
    }


    //------------------------------------------------------------------------
    // サウンドファイルを読み込む
    public void LoadSound(string name, string filePath)
    {
      // Path.Combine joins the name under the data folder, so "se/hit.wav" becomes
      // "/Application/Data/se/hit.wav".
      sounds.Add(name, new Sound(System.IO.Path.Combine("/Application/Data/", filePath)) );
    }
    //------------------------------------------------------------------------
    // 効果音を再生する
    public void PlaySound(string name)
    {
      // Each call makes its own player, so the same effect can overlap itself.
      SoundPlayer player = sounds[name].CreatePlayer();
      player.Play();
      soundPlayers.Add(player);
    }

    //------------------------------------------------------------------------
    // BGMを再生する
    public void PlayBGM(string filePath, float vol)
    {
      // Releases the previous track and player before creating new ones, so only one track plays
      // at a time.
      Dispose();
      bgm               = new Bgm(System.IO.Path.Combine("/Application/Data/", filePath));
      mainBgmPlayer     = bgm.CreatePlayer();
      mainBgmPlayer.PlaybackRate = 1.0f;
      mainBgmPlayer.Volume = vol;
      mainBgmPlayer.Play();
    }
    //------------------------------------------------------------------------
    // BGMを一時停止する
    public void PauseBGM()
    {
      if (mainBgmPlayer == null) return;
      if(mainBgmPlayer.Status == BgmStatus.Playing)
      {
        mainBgmPlayer.Pause();
      }
    }
    //------------------------------------------------------------------------
    // BGMを再開する
    public void ResumeBGM()
    {
      if (mainBgmPlayer == null) return;
      if(mainBgmPlayer.Status == BgmStatus.Paused)
      {
        mainBgmPlayer.Resume();
      }
    }
    //------------------------------------------------------------------------
    // BGMの音量を設定する
    public void SetBGMVolume(float src)
    {
      if (mainBgmPlayer == null) return;
      mainBgmPlayer.Volume = src;
    }

    //------------------------------------------------------------------------
    // BGMの音量を取得する
    public float GetBGMVolume()
    {
      // When no track has been started, this reports full volume, 1.
      if (mainBgmPlayer == null) return 1;
      return mainBgmPlayer.Volume;
    }

    //------------------------------------------------------------------------
    // 音楽が停止したか?
    public bool IsBGMStopped()
    {
      // Before any track has started, this reports stopped, as if a track had ended.
      if (mainBgmPlayer == null) return true;
      if(mainBgmPlayer.Status == BgmStatus.Stopped)
      {
        return true;
      }
      return false;
    }
  }
}
