using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;

namespace ZalriRel
{
    /// <summary>
    /// Manager interno de XACT
    /// </summary>
    internal class XACT
    {
        /// <summary>
        /// Motor
        /// </summary>
        private AudioEngine _engine;

        /// <summary>
        /// Colección de wave banks
        /// </summary>
        private ZList<WaveBank> _waves;
        /// <summary>
        /// Colección de sound banks
        /// </summary>
        private ZList<SoundBank> _sounds;
        /// <summary>
        /// Colección de cues
        /// </summary>
        private ZList<Cue> _playing;
        /// <summary>
        /// Colección de categorias
        /// </summary>
        private ZList<AudioCategory> _categories;
        /// <summary>
        /// Colección de volumenes para las categorias
        /// </summary>
        private ZList<float> _volumecategories;

        /// <summary>
        /// Constructor del manager
        /// </summary>
        /// <param name="filename">Archivo XML que contiene la descripción de los bancos</param>
        public XACT(string filename)
        {
            _waves = new ZList<WaveBank>();
            _sounds = new ZList<SoundBank>();
            _playing = new ZList<Cue>();
            _categories = new ZList<AudioCategory>();
            _volumecategories = new ZList<float>();
            LoadXML(filename);
        }

        /// <summary>
        /// Carga y parsea los archivos xml
        /// </summary>
        /// <param name="filename">Archivo de paseo xml</param>
        private void LoadXML(string filename)
        {
            XMLContainer xml = new XMLContainer(filename);

            // The root "file" attribute names the XACT settings file. The banks must be loaded
            // after the engine exists.
            _engine = new AudioEngine(xml.GetStringAttribute("file"));

            if (_engine != null)
            {
                XMLContainerNode node;
                // GetChild is called repeatedly until it returns null, which reads each matching
                // child in turn.
                while ((node = xml.GetChild("wavebank")) != null)
                {
                    _waves.Add(node.GetStringAttribute("id"), new WaveBank(_engine, node.GetStringAttribute("file")));
                }

                while ((node = xml.GetChild("soundbank")) != null)
                {
                    _sounds.Add(node.GetStringAttribute("id"), new SoundBank(_engine, node.GetStringAttribute("file")));
                }

                while ((node = xml.GetChild("categorie")) != null)
                {
                    // The category volume is both stored and applied, so GetVolume reports the
                    // value from the XML until SetVolume changes it.
                    AudioCategory cat = _engine.GetCategory(node.GetStringAttribute("name"));
                    string name = node.GetStringAttribute("name");
                    float volume = node.GetFloatAttribute("volume");
                    _categories.Add(name, cat);
                    _volumecategories.Add(name, volume);
                    cat.SetVolume(volume);
                }
            }
        }

        /// <summary>
        /// Obtiene el banco de wave
        /// </summary>
        /// <param name="key">Nombre del banco</param>
        /// <returns>El banco buscado</returns>
        public WaveBank GetWaveBank(string key)
        {
            if (_waves.ContainsKey(key))
                return _waves[key];
            else
                return null;
        }

        /// <summary>
        /// Obtiene el banco de sound
        /// </summary>
        /// <param name="key">Nombre del banco</param>
        /// <returns>El banco buscado</returns>
        public SoundBank GetSoundBank(string key)
        {
            if (_sounds.ContainsKey(key))
                return _sounds[key];
            else
                return null;
        }

        public Cue GetCue(string bank, string sound)
        {
            // The messages appear swapped: a missing cue reports "Sound Bank not found.", and a
            // missing bank reports "Sound not found."
            Cue cue;
            if (GetSoundBank(bank) != null)
                if ((cue = GetSoundBank(bank).GetCue(sound)) != null)
                    return cue;
                else
                    throw new KeyNotFoundException("Sound Bank not found.");
            else
                throw new KeyNotFoundException("Sound not found.");
        }

        /// <summary>
        /// Play custom.
        /// El nombre se usa para la posterior comprobación de parado
        /// </summary>
        /// <param name="name">Nombre asignado para el sonido</param>
        /// <param name="bank">Banco</param>
        /// <param name="sound">Sonido</param>
        public void Play(string name, string bank, string sound)
        {
              // The name identifies a single playing slot. Playing under an existing name disposes
              // the old cue and replaces it. A missing bank throws a NullReferenceException here.
              if (!_playing.ContainsKey(name))
              {
                  _playing.Add(name, GetSoundBank(bank).GetCue(sound));
              }
              else
              {
                  _playing[name].Dispose();
                  _playing[name] = GetSoundBank(bank).GetCue(sound);
              }

                _playing[name].Play();
        }

        /// <summary>
        /// Play once
        /// </summary>
        /// <param name="bank">Bank</param>
        /// <param name="sound">Sound</param>
        public void PlayOnce(string bank, string sound)
        {
            // The cue made for the check is the one played.
            Cue cue;
            if (GetSoundBank(bank) != null)
                if ((cue = GetSoundBank(bank).GetCue(sound)) != null)
                    cue.Play();
                else
                    throw new KeyNotFoundException("Sound Bank not found.");
            else
                throw new KeyNotFoundException("Sound not found.");
        }
        
        /// <summary>
        /// Detiene un sonido
        /// </summary>
        /// <param name="name">Nombre del sonido</param>
        public void Stop(string name)
        {
            // Unknown names are ignored. A stopped cue is removed from the table on the next
            // Update.
            if (_playing.ContainsKey(name))
                _playing[name].Stop(AudioStopOptions.Immediate);
        }

        /// <summary>
        /// Selecciona el volumen por categoria
        /// </summary>
        /// <param name="categorie">Categoría</param>
        /// <param name="vol">Volumen</param>
        /// <returns>True si la categoria existe</returns>
        public bool SetVolume(string categorie, float vol)
        {
            // The category name must already be known. An unknown name throws in the indexer
            // instead of returning false.
            _categories[categorie].SetVolume(vol);
            _volumecategories[categorie] = vol;
            return true;
        }

        /// <summary>
        /// Obtiene el volumen de una categoria
        /// </summary>
        /// <param name="categorie">Categoria</param>
        /// <returns>Volumen</returns>
        public float GetVolume(string categorie)
        {
            if (_volumecategories.ContainsKey(categorie))
                return _volumecategories[categorie];
            else
                throw new KeyNotFoundException("Sound categorie not found.");
        }
        
        /// <summary>
        /// Actualización
        /// </summary>
        /// <param name="gameTime">Tiempo relativo de actualización</param>
        public void Update(GameTime gameTime)
        {
            // The audio engine must be updated every frame so cue states advance. Stopped cues are
            // collected first and removed after the loop, because a collection cannot change while
            // it is being enumerated.
            _engine.Update();

            //Eliminamos los sonidos que ya no se estan reproduciendo
            List<string> paradas = new List<string>();
            foreach (KeyValuePair<string, Cue> cue in _playing)
            {
                if (cue.Value.IsStopped)
                {
                    paradas.Add(cue.Key);
                }
            }

            foreach (string k in paradas)
            {
                _playing[k].Dispose();
                _playing.Remove(k);
            }
        }

        /// <summary>
        /// Limpiador de sonido
        /// </summary>
        public void Clear()
        {
            // Banks and playing cues are disposed.
            foreach (KeyValuePair<string, WaveBank> pair in _waves)
                pair.Value.Dispose();
            foreach (KeyValuePair<string, SoundBank> pair in _sounds)
                pair.Value.Dispose();
            _waves.Clear();
            _sounds.Clear();

            foreach (KeyValuePair<string, Cue> pair in _playing)
                pair.Value.Dispose();

            _playing.Clear();
        }
    }
}
