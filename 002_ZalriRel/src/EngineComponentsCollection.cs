using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;

namespace ZalriRel
{
    /// <summary>
    /// Clase que controla la insefrción y eliminación segura de componentes de la lógica
    /// </summary>
    public class EngineComponentsCollection
    {
        /// <summary>
        /// Lista segura de actualización de lógica
        /// </summary>
        private Collection<EngineComponent> _safedlist;

        /// <summary>
        /// Añadidos o eliminados desde el último frame
        /// </summary>
        private Collection<EngineComponent> _adds, _removes;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public EngineComponentsCollection()
        {
            // Adds and removes are buffered and applied after the update pass, so components can
            // add or remove each other while being updated.
            _adds = new Collection<EngineComponent>();
            _removes = new Collection<EngineComponent>();
            _safedlist = new Collection<EngineComponent>();
        }

        /// <summary>
        /// Añade un componente de lógica a la lista de actualización
        /// </summary>
        /// <param name="component">Componente a añadir</param>
        public void Add(EngineComponent component)
        {
            // This prevents duplicates among both pending and active components. A component that
            // is pending removal can still be added again: the removal is dropped.
            if (component != null)
            {
                while (_removes.Remove(component)) { }
                if (!_adds.Contains(component) && !_safedlist.Contains(component))
                    _adds.Add(component);
            }
        }

        /// <summary>
        /// Elimina un componente de la lógica
        /// </summary>
        /// <param name="component">Componente eliminado</param>
        public void Remove(EngineComponent component)
        {
            // Removes are not deduplicated. A component is removed at the end of the current or
            // next Update.
            if (component != null)
                _removes.Add(component);
        }
        
        /// <summary>
        /// Limpia todos los elementos de la colección
        /// </summary>
        public void Clear()
        {
            // Pending removals are dropped too, so they cannot remove a component added again.
            _adds.Clear();
            _removes.Clear();
            _safedlist.Clear();
        }

        /// <summary>
        /// Gestiona las colecciones de inserción y eliminado segura
        /// </summary>
        /// <param name="gameTime">Tiempo de juego</param>
        public void Update(GameTime gameTime)
        {
            // The loop runs over a copy of the list. If a component throws
            // InvalidOperationException, its update ends there and the others still update.
            Collection<EngineComponent> list = new Collection<EngineComponent>();
            foreach (EngineComponent comp in _safedlist)
                list.Add(comp);

            foreach (EngineComponent comp in list)
            {
                try
                {
                    comp.Update(gameTime);
                }
                catch (InvalidOperationException)
                { }
            }

            // Changes are applied after the update pass, so a component added this frame first
            // updates on the next frame.
            UpdateCollections();
        }

        /// <summary>
        /// Actualiza las colecciones añadiendo o eliminado los componentes seleccionados
        /// </summary>
        private void UpdateCollections()
        {
            // Adds are applied before removes, so an add and a remove of the same component in one
            // frame cancel out.
            foreach (EngineComponent comp in _adds)
                _safedlist.Add(comp);

            foreach (EngineComponent comp in _removes)
                _safedlist.Remove(comp);

            _adds.Clear();
            _removes.Clear();
        }
    }
}
