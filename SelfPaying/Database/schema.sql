-- Tables, views and sequences of the hospital database that the service's SQL reads and writes
-- (Oracle DDL, loaded by stubs/mariadb.sh into MariaDB in Oracle mode).

-- 号表: one row a clinic label, date and time of day
CREATE TABLE clinic_for_regist (
  clinic_date DATE,
  clinic_label VARCHAR2(40),
  time_desc VARCHAR2(20),
  registration_limits NUMBER,
  appointment_limits NUMBER,
  current_no NUMBER,
  registration_num NUMBER,
  appointment_num NUMBER
);

-- 号别
CREATE TABLE clinic_index (
  clinic_label VARCHAR2(40),
  clinic_dept VARCHAR2(20),
  doctor VARCHAR2(20),
  clinic_type VARCHAR2(20),
  clinic_position VARCHAR2(100)
);

CREATE TABLE dept_dict (
  dept_code VARCHAR2(20),
  dept_name VARCHAR2(40),
  dept_rank NUMBER,
  outp_or_inp VARCHAR2(2)
);

CREATE TABLE staff_dict (
  user_name VARCHAR2(20),
  name VARCHAR2(20),
  title VARCHAR2(20),
  dept_code VARCHAR2(20),
  emp_no VARCHAR2(20),
  input_code VARCHAR2(20),
  job VARCHAR2(20),
  create_date DATE
);

-- 号类的收费项目
CREATE TABLE clinic_type_setting (
  clinic_type VARCHAR2(20),
  charge_item VARCHAR2(20),
  price_item VARCHAR2(20)
);

CREATE TABLE price_list (
  item_code VARCHAR2(20),
  price NUMBER,
  stop_date DATE,
  item_class VARCHAR2(2),
  item_name VARCHAR2(100),
  item_spec VARCHAR2(50),
  units VARCHAR2(20),
  input_code VARCHAR2(20),
  start_date DATE,
  class_on_outp_rcpt VARCHAR2(10),
  class_on_reckoning VARCHAR2(10),
  subj_code VARCHAR2(10)
);

-- 出诊医生排班: each schedule row with its clinic label's department and doctor
CREATE VIEW v_staff_dict_dr AS
SELECT r.*, i.clinic_type, i.doctor, i.clinic_dept, d.dept_code, d.dept_name, d.dept_rank,
       s.user_name, s.name, s.title
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label
  LEFT JOIN dept_dict d ON d.dept_code = i.clinic_dept
  LEFT JOIN staff_dict s ON s.user_name = i.doctor;

-- 当日出诊安排: each schedule row with its clinic label's doctor (no column shared with staff_dict)
CREATE VIEW v_arrange AS
SELECT r.clinic_date, r.clinic_label, r.time_desc, r.registration_limits, r.appointment_limits,
       r.current_no, r.registration_num, r.appointment_num, i.doctor
  FROM clinic_for_regist r
  JOIN clinic_index i ON i.clinic_label = r.clinic_label;

-- 病人主索引
CREATE TABLE pat_master_index (
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  sex VARCHAR2(10),
  date_of_birth DATE,
  id_no VARCHAR2(20),
  charge_type VARCHAR2(20),
  create_date DATE,
  identity VARCHAR2(20),
  next_of_kin_phone VARCHAR2(20),
  operator VARCHAR2(20),
  inp_no VARCHAR2(20)
);

-- 挂号记录
CREATE TABLE clinic_master (
  visit_date DATE,
  visit_no NUMBER,
  clinic_label VARCHAR2(40),
  visit_time_desc VARCHAR2(20),
  serial_no NUMBER,
  serial_no_actual NUMBER,
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  sex VARCHAR2(10),
  age NUMBER,
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  insurance_no VARCHAR2(40),
  clinic_type VARCHAR2(20),
  first_visit_indicator NUMBER,
  visit_dept VARCHAR2(20),
  doctor VARCHAR2(20),
  registration_status NUMBER,
  registering_date DATE,
  regist_fee NUMBER,
  clinic_fee NUMBER,
  other_fee NUMBER,
  clinic_charge NUMBER,
  clinic_no VARCHAR2(30),
  operator VARCHAR2(20),
  mode_code VARCHAR2(10),
  card_name VARCHAR2(40),
  mr_provided_indicator NUMBER,
  patient_source VARCHAR2(20),
  media_source VARCHAR2(20),
  clinic_self NUMBER,
  pay_way VARCHAR2(20),
  trade_no VARCHAR2(50),
  fund_fee NUMBER,
  cash_fee NUMBER,
  self_fee NUMBER,
  insur_flag NUMBER,
  returned_date DATE,
  card_no VARCHAR2(30)
);

-- 挂号的分时说明
CREATE TABLE tb_registrationresolve (
  visit_date DATE,
  visit_no NUMBER,
  visit_text VARCHAR2(40)
);

-- 退号记录
CREATE TABLE clinic_returned_acct (
  visit_date DATE,
  visit_no NUMBER,
  clinic_label VARCHAR2(40),
  time_desc VARCHAR2(20),
  patient_id VARCHAR2(20),
  patient_name VARCHAR2(40),
  regist_fee NUMBER,
  clinic_fee NUMBER,
  other_fee NUMBER,
  operator VARCHAR2(20),
  returned_date DATE,
  returned_operator VARCHAR2(20),
  pay_way VARCHAR2(20)
);

-- 挂号序号 (outpadm.visit_no)
CREATE SEQUENCE visit_no;

-- 门诊预交金收据
CREATE TABLE prepayment_rcpt (
  rcpt_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  transact_type VARCHAR2(20),
  transact_date DATE,
  pay_way VARCHAR2(20),
  amount NUMBER,
  operator_no VARCHAR2(20),
  card_no VARCHAR2(40),
  used_flag VARCHAR2(2),
  visit_id NUMBER,
  bank VARCHAR2(40),
  check_no VARCHAR2(20),
  refunded_rcpt_no VARCHAR2(20),
  acct_no VARCHAR2(40),
  addr VARCHAR2(100),
  check_div VARCHAR2(20),
  bank_code VARCHAR2(20),
  settled_no VARCHAR2(20),
  used_rcpt_no VARCHAR2(20),
  bank_auount_no VARCHAR2(40),
  invoice_no VARCHAR2(20),
  serial_no VARCHAR2(40),
  settled_pre_no VARCHAR2(20),
  settle_balance NUMBER,
  wx_order_no VARCHAR2(64)
);

-- 病人 (就诊卡)
CREATE TABLE pat_card_memo (
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  sex VARCHAR2(10),
  date_of_birth DATE,
  id_no VARCHAR2(20),
  phone_number VARCHAR2(20),
  charge_type VARCHAR2(20),
  card_no VARCHAR2(40),
  card_type VARCHAR2(20),
  expiration_date DATE,
  nation VARCHAR2(20),
  identity VARCHAR2(20),
  flag VARCHAR2(10),
  operator VARCHAR2(20)
);

-- 门诊处方 (charge_indicator 0: 未收费)
CREATE TABLE outp_presc (
  visit_date DATE,
  visit_no NUMBER,
  charge_indicator NUMBER,
  charges NUMBER,
  serial_no VARCHAR2(20),
  presc_no NUMBER,
  item_no NUMBER,
  drug_code VARCHAR2(20),
  drug_name VARCHAR2(80),
  drug_spec VARCHAR2(40),
  units VARCHAR2(20),
  amount NUMBER
);

-- 门诊治疗
CREATE TABLE outp_treat_rec (
  visit_date DATE,
  visit_no NUMBER,
  charge_indicator NUMBER,
  charges NUMBER,
  serial_no VARCHAR2(20),
  item_no NUMBER,
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  units VARCHAR2(20),
  amount NUMBER
);

-- 门诊处方明细
CREATE TABLE outp_presc_t (
  visit_date DATE,
  visit_no NUMBER,
  serial_no VARCHAR2(20),
  order_no NUMBER,
  presc_no NUMBER,
  drug_code VARCHAR2(20),
  charge_indicator NUMBER,
  item_no NUMBER,
  item_class VARCHAR2(2),
  drug_name VARCHAR2(80),
  drug_spec VARCHAR2(40),
  firm_id VARCHAR2(20),
  units VARCHAR2(10),
  repetition NUMBER,
  abidance NUMBER,
  dosage NUMBER,
  dosage_units VARCHAR2(10),
  administration VARCHAR2(20),
  frequency VARCHAR2(20),
  dispensary VARCHAR2(20)
);

-- 门诊医嘱费用
CREATE TABLE outp_orders_costs (
  visit_date DATE,
  visit_no NUMBER,
  serial_no VARCHAR2(20),
  order_no NUMBER,
  item_class VARCHAR2(4),
  item_code VARCHAR2(20),
  charges NUMBER,
  patient_id VARCHAR2(20),
  order_class VARCHAR2(2),
  order_sub_no NUMBER,
  item_no NUMBER,
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  units VARCHAR2(10),
  amount NUMBER,
  costs NUMBER,
  performed_by VARCHAR2(20),
  ordered_by_dept VARCHAR2(20),
  ordered_by_doctor VARCHAR2(20),
  class_on_rcpt VARCHAR2(10),
  charge_indicator NUMBER
);

-- 病人就诊卡
CREATE TABLE medical_card_memo (
  patient_id VARCHAR2(20),
  card_no VARCHAR2(40),
  card_type VARCHAR2(20),
  expiration_date DATE,
  account_status VARCHAR2(2),
  alergy_drugs VARCHAR2(100),
  diag1 VARCHAR2(100),
  diag2 VARCHAR2(100),
  diag3 VARCHAR2(100),
  blood_type VARCHAR2(10),
  account_pwd VARCHAR2(40),
  rcpt_no VARCHAR2(20),
  flag VARCHAR2(10),
  operator_no VARCHAR2(20),
  operate_date DATE,
  card_money NUMBER,
  psw VARCHAR2(40)
);

-- 预交金支付明细（POS、微信）
CREATE TABLE prepayment_rcpt_extend1 (
  pre1_id VARCHAR2(20),
  pre1_rcpt_no VARCHAR2(40),
  pre1_type VARCHAR2(10),
  pre1_wx_no VARCHAR2(64),
  pre1_wx_indent_no VARCHAR2(64),
  pre1_wx_serial_no VARCHAR2(64),
  pre1_pos_no VARCHAR2(40),
  pre1_batch_no VARCHAR2(40),
  pre1_reference_no VARCHAR2(40),
  pre1_pos_terminal_no VARCHAR2(40),
  pre1_business_no VARCHAR2(40),
  pre1_date VARCHAR2(20),
  pre1_time VARCHAR2(20)
);

-- 病人ID、预交金收据号
CREATE SEQUENCE sq_patid;

-- 门诊收据主记录
CREATE TABLE outp_rcpt_master (
  rcpt_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  unit_in_contract VARCHAR2(20),
  visit_date DATE,
  total_costs NUMBER,
  total_charges NUMBER,
  operator_no VARCHAR2(20),
  insur_flag NUMBER,
  charge_indicator NUMBER
);

-- 门诊收据的支付方式
CREATE TABLE outp_payments_money (
  rcpt_no VARCHAR2(20),
  payment_no NUMBER,
  money_type VARCHAR2(20),
  payment_amount NUMBER,
  refunded_amount NUMBER,
  prepay_no VARCHAR2(20),
  yj_flag VARCHAR2(10),
  yj_dt_impback DATE
);

-- 门诊收据明细
CREATE TABLE outp_bill_items (
  visit_date DATE,
  visit_no NUMBER,
  rcpt_no VARCHAR2(20),
  item_no NUMBER,
  item_class VARCHAR2(10),
  class_on_rcpt VARCHAR2(10),
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  amount NUMBER,
  units VARCHAR2(20),
  performed_by VARCHAR2(20),
  costs NUMBER,
  charges NUMBER,
  confirmed_operator VARCHAR2(20),
  confirmed_datetime DATE,
  invoice_no VARCHAR2(20),
  flag VARCHAR2(10),
  repetition NUMBER,
  class_on_reckoning VARCHAR2(10),
  subj_code VARCHAR2(10),
  price_quotiety NUMBER,
  item_price NUMBER,
  order_no NUMBER,
  sub_order_no NUMBER,
  printed_rcpt_no VARCHAR2(20),
  administration VARCHAR2(100),
  data_source NUMBER,
  ordered_by_doctor VARCHAR2(20),
  ordered_by_dept VARCHAR2(20),
  writeoff NUMBER,
  clinic_item_name VARCHAR2(80),
  clinic_item_code VARCHAR2(20),
  fee NUMBER,
  feein NUMBER,
  feeout NUMBER,
  selfpay2 NUMBER,
  state NUMBER,
  fee_type VARCHAR2(10)
);

-- 住院就诊记录
CREATE TABLE pat_visit (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  dept_admission_to VARCHAR2(20),
  admission_date_time DATE,
  discharge_date_time DATE,
  bedno VARCHAR2(20),
  total_payments NUMBER,
  charge_type VARCHAR2(20)
);

-- 住院费用明细
CREATE TABLE inp_bill_detail (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  rcpt_no VARCHAR2(20),
  charges NUMBER,
  item_code VARCHAR2(20),
  item_name VARCHAR2(100),
  item_spec VARCHAR2(50),
  units VARCHAR2(20),
  amount NUMBER,
  item_price NUMBER,
  price_quotiety NUMBER,
  billing_date_time DATE,
  class_on_inp_rcpt VARCHAR2(10)
);

-- 自助机收据号
CREATE SEQUENCE seq_rcpt_zzj;

-- 住院清单打印记录
CREATE TABLE inp_bill_detail_print (
  ibdp_id VARCHAR2(20),
  patient_id VARCHAR2(20),
  billing_date_time DATE,
  ibdp_print VARCHAR2(20)
);

-- 门诊治疗项目（未收费）
CREATE TABLE outp_treat_rec_t (
  visit_date DATE,
  visit_no NUMBER,
  serial_no VARCHAR2(20),
  item_no NUMBER,
  item_class VARCHAR2(2),
  item_code VARCHAR2(20),
  item_name VARCHAR2(80),
  item_spec VARCHAR2(40),
  units VARCHAR2(10),
  frequency VARCHAR2(20),
  appoint_no VARCHAR2(20),
  charge_indicator NUMBER
);

-- 门诊病历
CREATE TABLE outp_mr (
  patient_id VARCHAR2(20),
  visit_date DATE,
  visit_no NUMBER,
  diag_desc VARCHAR2(200),
  illness_desc VARCHAR2(200),
  med_history VARCHAR2(200),
  anamnesis VARCHAR2(200),
  advice VARCHAR2(200),
  body_exam VARCHAR2(200),
  individual VARCHAR2(200)
);

CREATE TABLE diagnosis_dict (
  diagnosis_code VARCHAR2(20),
  diagnosis_name VARCHAR2(100)
);

CREATE TABLE administration_dict (
  administration_code VARCHAR2(20),
  administration_name VARCHAR2(40)
);

CREATE TABLE perform_freq_dict (
  serial_no NUMBER,
  freq_desc VARCHAR2(20)
);

-- 收费项目大类
CREATE TABLE bill_item_class_dict (
  class_code VARCHAR2(2),
  class_name VARCHAR2(20)
);

CREATE SEQUENCE sq_rcpt_number;

-- 待发药处方
CREATE TABLE drug_presc_master_temp (
  presc_date DATE,
  presc_no NUMBER,
  dispensary VARCHAR2(20),
  patient_id VARCHAR2(20),
  name VARCHAR2(40),
  name_phonetic VARCHAR2(40),
  identity VARCHAR2(20),
  charge_type VARCHAR2(20),
  presc_type NUMBER,
  presc_attr VARCHAR2(20),
  presc_source NUMBER,
  repetition NUMBER,
  costs NUMBER,
  payments NUMBER,
  ordered_by VARCHAR2(20),
  prescribed_by VARCHAR2(20),
  entered_by VARCHAR2(20),
  doctor_user VARCHAR2(20),
  rcpt_no VARCHAR2(20),
  count_per_repetition NUMBER,
  clinic_no VARCHAR2(20),
  is_send NUMBER,
  send_win_no VARCHAR2(10)
);

CREATE TABLE drug_presc_detail_temp (
  presc_date DATE,
  presc_no NUMBER,
  item_no NUMBER,
  drug_code VARCHAR2(20),
  drug_spec VARCHAR2(40),
  drug_name VARCHAR2(80),
  firm_id VARCHAR2(20),
  package_spec VARCHAR2(40),
  package_units VARCHAR2(10),
  quantity NUMBER,
  costs NUMBER,
  payments NUMBER,
  administration VARCHAR2(100),
  order_no NUMBER,
  order_sub_no NUMBER,
  dosage_each NUMBER,
  dosage_units VARCHAR2(10),
  frequency VARCHAR2(20),
  freq_detail VARCHAR2(20),
  batch_no VARCHAR2(20),
  flag VARCHAR2(2),
  presc_psno NUMBER,
  skintest NUMBER,
  purchase_price_amt NUMBER,
  diag_desc VARCHAR2(200),
  skin_flag VARCHAR2(2),
  round_amt NUMBER,
  yj_flag VARCHAR2(2),
  yj_dt_impback DATE
);

-- 门诊医嘱主记录
CREATE TABLE outp_order_desc (
  visit_date DATE,
  visit_no NUMBER,
  patient_id VARCHAR2(20),
  presc_indicator NUMBER,
  presc_attr VARCHAR2(20),
  ordered_by_dept VARCHAR2(20),
  ordered_by_doctor VARCHAR2(20),
  rcpt_no VARCHAR2(20),
  clinic_no VARCHAR2(20)
);

-- 检查申请与项目
CREATE TABLE exam_appoints (
  exam_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  costs NUMBER,
  charges NUMBER,
  billing_indicator NUMBER
);

CREATE TABLE exam_items (
  exam_no VARCHAR2(20),
  billing_indicator NUMBER
);

-- 检验申请与项目
CREATE TABLE lab_test_master (
  test_no VARCHAR2(20),
  patient_id VARCHAR2(20),
  billing_indicator NUMBER
);

CREATE TABLE lab_test_items (
  test_no VARCHAR2(20),
  billing_indicator NUMBER
);

-- 住院诊断
CREATE TABLE diagnosis (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  diagnosis_type VARCHAR2(2),
  diagnosis_desc VARCHAR2(200)
);

-- 在院病人
CREATE TABLE pats_in_hospital (
  patient_id VARCHAR2(20),
  visit_id NUMBER,
  prepayments NUMBER,
  total_charges NUMBER
);

-- 住院收据费用分类
CREATE TABLE inp_rcpt_fee_dict (
  fee_class_code VARCHAR2(10),
  fee_class_name VARCHAR2(40)
);

-- 挂号记录的留底, same columns as clinic_master
CREATE TABLE clinic_master_ly AS SELECT * FROM clinic_master WHERE 1 = 0;

-- 平台号源编码: the new id and the old description date_label_timedesc
CREATE TABLE clinic_for_regist_ls (
  cfrl_new_id VARCHAR2(60),
  cfrl_old_desc VARCHAR2(100)
);

-- 候诊队列
CREATE TABLE outp_wait_queue (
  visit_date DATE,
  visit_no NUMBER,
  worked_indicator NUMBER
);

CREATE TABLE outp_counsel_patient_source (
  visit_date DATE,
  visit_no NUMBER
);
