/*
 * Renders one shop slot for a product and handles taps on it: an owned product is equipped locally
 * at once, while an unowned one shows its unlock description from achievement thresholds. Init
 * must run first. It resolves the parent MyShopController and MyProductContainer, registers the
 * slot in the controller's Slots and draws it. Start then finds the scene flash and particle
 * objects and hooks the button. The controller's IsChangingSkin flag is shared by the slots and
 * blocks a second tap while a change or lookup is still running.
 */
using AlreNor.Services.MetaGame.Achievements;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Template.Shop {
	public class MyCustomShopProductComponent : ShopProductComponent
	{
	    /// <summary>
	    /// Local copies of Product.IsOwned and Product.Activated; Draw(false) refreshes them from
	    /// the product, while Draw(true) keeps whatever was set locally.
	    /// </summary>
	    public bool LocalIsOwned = false;
	    
	    public bool LocalIsActivated = false;
	    
	    /// <summary>
	    /// Taken from the container's HaveRewardedButton in Init; tapping an unowned rewarded slot
	    /// also fills the container's rewarded button.
	    /// </summary>
	    public bool IsRewardedSkin = false;
	    
	    private string _achievementText;
	    
	    [SerializeField]
	    private Text _productTitle = null;

	    [SerializeField]
	    private Image _productImage = null;

	    [SerializeField]
	    private GameObject _highlightEdge = null;
	    
	    [SerializeField]
	    private Image _background;
	    
	    private GameObject _playerSkinFlash = null;
	    
	    private ParticleSystem _playerParticleSystem;

	    private Button _button = null;

	    private MyShopController _myShopController;
	    
		private MyProductContainer _myProductContainer;
		
		private PlayerSkinController _playerSkinController;

	    public MyCustomShopProductComponent(ShopProduct product) : base(product) {
	    }
	    
	    void Start() {
		    // Looked up by name, so both objects must exist in the scene when Start runs; the tap
		    // handler uses them.
		    _playerSkinFlash = GameObject.Find("PlayerSkinFlash");
		    _playerParticleSystem = GameObject.Find("ParticleWave").GetComponent<ParticleSystem>();
		    _button = this.gameObject.GetComponent<Button>();
		    if (_button == null) {
			    _button = this.gameObject.AddComponent<Button>();
		    }
		    _button.onClick.AddListener(this.EquipOrDispAchievement);
	    }

	    private void EquipOrDispAchievement()
	    {
		    // Cleared first, so even a tap that is ignored below leaves the description empty.
		    _myShopController.SetAchievementDescriptionText(string.Empty);
		    if (_myShopController.IsChangingSkin) {
			    return;
		    }

		    if (LocalIsActivated) {
			    return;
		    }

		    // Set before any work; each branch below clears it again, the async ones inside their
		    // Then and Catch callbacks.
		    _myShopController.IsChangingSkin = true;

		    if (LocalIsOwned)
		    {
			    _myShopController.LocalActivateProduct(this);
			    _playerSkinController.SetSkin(Product.ProductId);
			    // Turning the flash off and then on restarts it even when it was already active.
			    _playerSkinFlash.SetActive(false);
                _playerSkinFlash.SetActive(true);
                _playerParticleSystem.Play();
			    _myShopController.IsChangingSkin = false;

		    }
		    else
		    {
				// Not exclusive with the lookups below: a rewarded skin also gets its achievement
				// description shown.
				if (IsRewardedSkin)
				{
					_myProductContainer.RewardedButtonScript.SetFromShopProduct(Product);
					_myShopController.IsChangingSkin = false;
				}
				if (Product.Level == ShopProduct.LEVELS.LEGENDARY) {
					Product.GetAchievementThresholds()
						.Then(thresholds => {
							// The last threshold that is not skipped wins: for thresholds [A,
							// skipped, B] the text ends as B's description, and the redraw runs
							// twice.
							foreach (AchievementThreshold threshold in thresholds) {
								if (threshold.Achievement.Id == "totalNbShopRewardedSeen") {
									continue;
								}
								_myShopController.SetAchievementDescriptionText(threshold.Description);
								_myShopController.DrawAllShopProductComponent(true);
								_myShopController.IsChangingSkin = false;
							}
							// Also when every threshold was skipped or there is none.
							_myShopController.IsChangingSkin = false;
						})
						.Catch(err =>
						{
							Debug.LogError(err);
							_myShopController.DrawAllShopProductComponent(true);
							_myShopController.IsChangingSkin = false;
						});

				}
				else {
					Product.GetAchievementThreshold()
						.Then(threshold =>
						{
							_myShopController.SetAchievementDescriptionText(threshold.Description);
							_myShopController.DrawAllShopProductComponent(true);
							_myShopController.IsChangingSkin = false;
						})
						.Catch(err =>
						{
							Debug.LogError(err);
							_myShopController.DrawAllShopProductComponent(true);
							_myShopController.IsChangingSkin = false;
						});
				}
		    }
	    }
	    
	    void OnEnable() {
	    }
	    
	    public override void Init(ShopProduct _product)
	    {
		    _myShopController = gameObject.GetComponentInParent<MyShopController>();
		    _myProductContainer = gameObject.GetComponentInParent<MyProductContainer>();
		    _playerSkinController = GameObject.Find("Player").gameObject.GetComponent<PlayerSkinController>();
		    base.Init(_product);
		    IsRewardedSkin = _myProductContainer.HaveRewardedButton;
		    _achievementText = IsRewardedSkin ? _product.ProductId + "Rewarded" : string.Empty;
		    _productTitle.text = string.Empty; 
		    _product.GetIcon().Then(sprite => _productImage.sprite = sprite);
		    _myShopController.Slots.Add(this);
		    Draw(false);
	    }
	    
	    /// <summary>
	    /// With local true, the owned and activated flags are used as they stand, so a tap can show
	    /// its result without re-reading the product. Example: an owned and activated slot gets a
	    /// green background, the title "complete", the edge shown and the image white at alpha 0.9
	    /// instead of 0.8.
	    /// </summary>
	    public void Draw(bool local = false)
	    {
		    if (!local) {
				UpdateFromServer();
		    }

		    if (LocalIsOwned)
		    {
			    //sprite color
			    _productImage.color = new Color(1f, 1f, 1f, 0.8f);
					
				//background color
			    _background.color = new Color(0.05f, 0.66f, 0.4f);
				    
			    _productTitle.text = "complete";
		    }
		    else
		    {
			    //graphic color
			    _productImage.color = new Color(0, 0, 0, 0.3f);

				//background color
			    _background.color = new Color(0, 0, 0, 0.4f);
				
			    _productTitle.text = string.Empty;
		    }
		    
		    _highlightEdge.SetActive(LocalIsActivated);

		    if (LocalIsActivated)
		    {
			    _productImage.color = new Color(1f, 1f, 1f, 0.9f);
		    }
	    }
	    
	    private void UpdateFromServer() {
		    LocalIsOwned = Product.IsOwned;
		    LocalIsActivated = Product.Activated;
	    }
	    
	    public void Activate()
	    {
		    // The skin comes from the product returned by the activation. Redrawing with the
		    // default argument re-reads state from the products. The description is cleared as
		    // soon as the request is issued, without waiting for it to finish.
		    ShopController.ActivateProduct(Product)
			    .Then(product =>
			    {
					_playerSkinController.SetSkin(product.ProductId);
				    _myShopController.DrawAllShopProductComponent();
			    })
			    .Catch(err =>
			    {
				    Debug.LogError(err);
				    _myShopController.DrawAllShopProductComponent();
			    });
		    _myShopController.SetAchievementDescriptionText(string.Empty);
	    }
	
	}
}
