/*
 * Holds print settings; a new instance defaults to one copy sent to the printer.
 */
namespace LorleTec.Reports.Engine {
    public class PrintOptions {
        public virtual int Copie { get; set; }
        public Destinations Destination { get; set; }

        public PrintOptions() {
            this.Copie = 1;
            this.Destination = Destinations.Printer;
        }
    }
}
