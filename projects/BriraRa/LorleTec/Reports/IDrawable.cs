namespace LorleTec.Reports {
    /// <summary>
    /// Utilizzato per specificare quando non verrà stampata la sezione
    /// </summary>
    public enum DrawableOmit {
        /// <summary>
        /// La sezione verrà sempre stampata
        /// </summary>
        Never,
        /// <summary>
        /// La sezione non verrà stampata nella prima pagina
        /// </summary>
        FirstPage,
        /// <summary>
        /// La sezione non verrà stampata in tutte le pagine eccetto la prima
        /// </summary>
        NotOnFirstPage,
        /// <summary>
        /// La sezione non verrà stampata in tutte le pagine eccetto l'ultima
        /// </summary>
        LastPage,
        /// <summary>
        /// La sezione non verrà stampata nell'ultima pagina
        /// </summary>
        NotOnLastPage,
        /// <summary>
        /// La sezione verrà stampata o meno in base all'formula impostata
        /// </summary>
        Formula
    }

    /// <summary>
    /// Funzioni che una classe deve implementare affinchè il relativo oggetto venga visualizzato sul report
    /// </summary>
    internal interface IDrawable {
        /// <summary>
        /// Disegna l'oggetto sul report
        /// </summary>
        bool Render(IRender engine, IStorage storage);

        /// <summary>
        /// Determina se l'oggetto verrà stampato nel report o meno
        /// </summary>
        bool IsVisible(IStorage storage);

        /// <summary>
        /// Restituisce quando la sezione verrà stampata o meno
        /// </summary>
        DrawableOmit Omit { get; set; }
    }
}
