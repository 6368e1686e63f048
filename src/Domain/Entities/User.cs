namespace Bralavia.Business.Cage.Domain.Entities
{
    /// <summary>
    /// Classe para definir uma instancia utilizador
    /// </summary>
    public class User
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// FullName
        /// </summary>
        public string FullName { get; set; }
    }
}
