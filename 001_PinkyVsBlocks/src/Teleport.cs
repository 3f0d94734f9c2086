/*
 * A hidden drawable entity loaded from the teleport definition.
 */
using ZalriRel;

namespace PinkyVsBlocks {
    public class Teleport : Drawable2DEntity {
        public Teleport(Engine game)
            : base(game, "Ents/world/teleport.xml") {
            this.Visible = false;
        }
    }
}
