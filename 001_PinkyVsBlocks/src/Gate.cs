/*
 * A hidden physical gate whose Open starts a 1000 ms death and plays the gate sound.
 */
using ZalriRel;

namespace PinkyVsBlocks {
    public class Gate : Physical2DEntity {
        public Gate(Engine game)
            : base(game, "Ents/world/gate.xml") {
            this.Visible = false;
        }
        public void Open() {
            this.Die(1000);
            this.Engine.PlaySound("xact", "sb1", "gate", "gate");
        }
    }
}
