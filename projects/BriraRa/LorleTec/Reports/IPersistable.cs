/*
 * Contract for objects that initialise themselves from an XML element.
 */
using System.Xml.Linq;

namespace LorleTec.Reports {
    public interface IPersistable {
        void Load(XElement node);
    }
}
