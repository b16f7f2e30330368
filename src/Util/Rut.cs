namespace VigiaKhipu.Util
{
    public static class Rut
    {
        /// <summary>
        /// Checks a Chilean RUT, with or without dots and dash: the last character is the
        /// modulo 11 check digit of the others, "K" standing for 10 and "0" for 11.
        /// </summary>
        public static bool ValidaRut(string rut)
        {
            string limpio = rut.Replace(".", string.Empty).Replace("-", string.Empty).Trim().ToUpper();
            if (limpio.Length < 2) return false;

            int suma = 0;
            int factor = 2;
            for (int i = limpio.Length - 2; i >= 0; i--)
            {
                if (!char.IsDigit(limpio[i])) return false;
                suma += (limpio[i] - '0') * factor;
                factor = factor == 7 ? 2 : factor + 1;
            }

            int resto = 11 - suma % 11;
            char digito = resto == 11 ? '0' : resto == 10 ? 'K' : (char)('0' + resto);
            return limpio[limpio.Length - 1] == digito;
        }
    }
}
