namespace Kalkulator1
{
    /// <summary>
    /// One fildpatern descriptor of a candidate pattern. The attribute-name getters return the
    /// names of the candidate attributes to read; every value is "" when absent.
    /// </summary>
    public class Field
    {
        private string name;
        private string name2;
        private string name2v2;
        private string plec;
        private string status;
        private string imie;
        private string imie2;
        private string nazwisko;
        private string data;
        private string saveAs;
        private string komitet;
        private string idCandidate;
        private string charNum;
        private string fill;
        private string name3;
        private string lista;
        private string display;

        public Field(string name, string name2, string name2v2, string plec, string status, string imie,
                     string imie2, string nazwisko, string data, string saveAs, string komitet,
                     string idCandidate, string charNum, string fill, string name3, string lista, string display)
        {
            this.name = name;
            this.name2 = name2;
            this.name2v2 = name2v2;
            this.plec = plec;
            this.status = status;
            this.imie = imie;
            this.imie2 = imie2;
            this.nazwisko = nazwisko;
            this.data = data;
            this.saveAs = saveAs;
            this.komitet = komitet;
            this.idCandidate = idCandidate;
            this.charNum = charNum;
            this.fill = fill;
            this.name3 = name3;
            this.lista = lista;
            this.display = display;
        }

        public string getName1()
        {
            return name;
        }

        public string getName2()
        {
            return name2;
        }

        public string getName2v2()
        {
            return name2v2;
        }

        public string getPlec()
        {
            return plec;
        }

        public string getStatus()
        {
            return status;
        }

        public string getImie1()
        {
            return imie;
        }

        public string getImie2()
        {
            return imie2;
        }

        public string getNazwisko()
        {
            return nazwisko;
        }

        public string getDataType()
        {
            return data;
        }

        public string getSave()
        {
            return saveAs;
        }

        public string getKomitet()
        {
            return komitet;
        }

        public string getIdCandidate()
        {
            return idCandidate;
        }

        public string getName3()
        {
            return name3;
        }

        public string getLista()
        {
            return lista;
        }

        public string getDisplay()
        {
            return display;
        }

        /// <summary>
        /// Range of the field's number box: 0..0, which callers read as no limit.
        /// </summary>
        public ValidationRange getRange(string name)
        {
            return new ValidationRange(name, 0, 0);
        }

        /// <summary>
        /// True when the descriptor takes its content from candidate or list data (it names a
        /// candidate or list attribute); false for a plain row with a label and a number box.
        /// </summary>
        public bool needImportData()
        {
            return imie != "" || imie2 != "" || nazwisko != "" || komitet != "" || plec != ""
                || idCandidate != "" || lista != "" || status != "";
        }
    }
}
